/*
 * Node shapes for a display tree: each node has text, a type string, a data part with a value and
 * a description, an opened state, and children. Nothing is initialised here, so Data, State and
 * Children stay null until assigned.
 */
using System;
using System.Collections.Generic;

namespace SYVIRO.Calculate.Models
{
    public class CalcIntermediateTreeNodeData
    {
        public string Value { get; set; }
        public string Description { get; set; }
    }

   
    public class CalcIntermediateTreeNodeState
    {
        public bool Opened { get; set; }
    }

   
    public class CalcIntermediateTreeNode
    {
        public string Text { get; set; }
        public string Type { get; set; }
        public CalcIntermediateTreeNodeData Data { get; set; }
        public CalcIntermediateTreeNodeState State { get; set; }
        public List<CalcIntermediateTreeNode> Children { get; set; }
    }    
}
