/*
 * Tree-shaped record of intermediate calculation values. Each node has a name, a numeric value
 * with a display format, an info text and child nodes, and also carries a fixed set of named
 * double fields.
 */
using System.Collections.Generic;

namespace SYVIRO.Calculate.Models
{
    public class CalcIntermediate
    {
        public string Name { get; set; }
        public double Value { get; set; }
        public string Format { get; set; }
        public string Info { get; set; }
        /// <summary>
        /// Children are of the same type, so results can nest to any depth.
        /// </summary>
        public List<CalcIntermediate> Subresults { get;  set; }
        public double Tdd { get; set; }
        public double Tad { get; set; }
        public double Tgabar { get; set; }
        public double Pv { get; set; }
        public double Pc { get; set; }
        public double R20 { get; set; }
        public double Br { get; set; }
        public double Kp { get; set; }
        public double Km { get; set; }
        public double Tg_DeltaH { get; set; }
        public double Tg_gamma { get; set; }
        public double Tg_Iwire { get; set; }
        public double Pv_At { get; set; }
        public double Pv_F { get; set; }
        public double Pv_Twire { get; set; }
        public double Pv_Tair { get; set; }
        public double Pc_Orient { get; set; }
        public double Pc_hc { get; set; }
        public double Pc_Glatitude { get; set; }
        public double Pc_delta { get; set; }
        public double Pc_Erad { get; set; }
        public double Pc_H { get; set; }
        public double Pc_Kh { get; set; }
        public double Pc_Wp { get; set; }

        /// <summary>
        /// Format defaults to "N6", the standard numeric format with six decimals and group
        /// separators. The child list starts empty so nodes can be appended directly.
        /// </summary>
        public CalcIntermediate()
        {
            Format = "N6";
            Subresults = new List<CalcIntermediate>();
        }
    }
}
