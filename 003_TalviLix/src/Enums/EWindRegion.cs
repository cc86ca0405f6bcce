namespace SYVIRO.Models.Enums
{
    /// <summary>
    /// Values count from zero in declaration order, so adding a member before Special renumbers it.
    /// </summary>
    public enum EWindRegion
    {
        [System.ComponentModel.Description("I")]
        I,
        [System.ComponentModel.Description("II")]
        II,
        [System.ComponentModel.Description("III")]
        III,
        [System.ComponentModel.Description("IV")]
        IV,
        [System.ComponentModel.Description("V")]
        V,
        [System.ComponentModel.Description("VI")]
        VI,
        [System.ComponentModel.Description("VII")]
        VII,
        [System.ComponentModel.Description("Особый")]
        Special
    }
}
