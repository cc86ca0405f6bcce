/*
 * A settable per-span result record: span Guid and name, air temperature, wind speed, I, wire
 * temperature, Imd and Imdd.
 */
using System;

namespace SYVIRO.Calculate.Models
{
    public class ResultSourceCondition
    {
        public Guid SpanId { get; set; }
        public string SpanName { get; set; }
        public float AirTemperature { get; set; }
        public float WindSpeed { get; set; }
        public float I { get; set; }
        public float WireTemperature { get; set; }
        public float Imd { get; set; }
        public float Imdd { get; set; }
    }
}
