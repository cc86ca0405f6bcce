/*
 * Holds one imported allowed-distance row as raw strings, with per-voltage height and condition
 * entries in Voltages, which the constructor starts empty so a row can be filled without a null
 * check.
 */
using System.Collections.Generic;
using GlobalLibrary;

namespace SYVIRO.Models.BussinessModels.Import
{
    public class AllowDistanceRow
    {
        public string Across { get; set; }

        public string PointPue { get; set; }

        public string TypeText { get; set; }

        public IList<VoltageAllowDistance> Voltages { get; set; }

        public AllowDistanceRow()
        {
            Voltages = new List<VoltageAllowDistance>();
        }
    }

    public class VoltageAllowDistance
    {
        public string Voltage { get; set; }

        public string Height { get; set; }

        public string Condition { get; set; }
    }
}
