/*
 * A settable record of a relief point implementing IRelief: distance, height and an ETypeRelief
 * kind.
 */
using System;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;

namespace SYVIRO.Calculate.Models.Internal
{
    public class Relief : IRelief
    {
        public float Distance { get; set; }
        public float Height { get; set; }
        public ETypeRelief Type { get; set; }

    }
}
