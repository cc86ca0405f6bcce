/*
 * Phases as bit flags: A, B and C are 1, 2 and 4, and the named pairs OR them, so A | C = AC = 5.
 */
using System;

namespace SYVIRO.Models.Enums
{
    [Flags]
    public enum EPhase
    {
        /// <summary>
        /// HasFlag(None) is true for any value, because None is 0.
        /// </summary>
        [System.ComponentModel.Description("Не указана")]
        None = 0,
        [System.ComponentModel.Description("A")]
        A = 1,
        [System.ComponentModel.Description("B")]
        B = 2,
        [System.ComponentModel.Description("C")]
        C = 4,
        [System.ComponentModel.Description("AB")]
        AB = (A | B),
        [System.ComponentModel.Description("AC")]
        AC = (A | C),
        [System.ComponentModel.Description("BC")]
        BC = (B | C),
        [System.ComponentModel.Description("ABC")]
        ABC = (A | B | C)
    }
}
