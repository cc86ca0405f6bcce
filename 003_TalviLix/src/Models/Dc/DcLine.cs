/*
 * Joins one Dc to one Line by their ids, with an integer SortNumber stored alongside the pair.
 */
using SYVIRO.Models.Enums;
using System;

namespace SYVIRO.Models
{
    public class DcLine
    {
        public int SortNumber { get; set; }
        public Guid DcID { get; set; }
        public Dc Dc { get; set; }
        public Guid LineId { get; set; }
        public Line Line { get; set; }
    }
}
