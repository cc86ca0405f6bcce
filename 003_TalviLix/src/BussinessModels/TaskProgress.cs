/*
 * Reports a task's progress value, identifiers, result text, error flag and message log; the
 * constructor creates the log empty so messages can be appended at once.
 */
using System;
using System.Collections.Generic;

namespace SYVIRO.Models.BussinessModels
{
    public class TaskProgress
    {
    public int Progress { get; set; }
    public Guid TaskID { get; set; }
    public Guid? AreaID { get; set; }
    public string Type { get; set; }
    public string Result { get; set; }
    public bool IsError { get; set; }
    public IList<MessageUser<int>> MessageLog { get; set; }

    public TaskProgress()
    {
        MessageLog = new List<MessageUser<int>>();
    }
    }
}
