namespace SYVIRO.Models.Enums
{
    /// <summary>
    /// По какому току учитывать расстояние
    /// </summary>
    public enum EDistanceCurrentNorming
    {
        /// <summary>
        /// Максмимально-длительному току Imax
        /// </summary>
        [System.ComponentModel.Description("C учетом максимальной токовой нагрузки")]
        Imax,
        /// <summary>
        /// ДопТокСпус I0
        /// </summary>
        [System.ComponentModel.Description("Без учета токовой нагрузки")]
        I0,
        /// <summary>
        /// These are aliases only: I_1_3 and Whole equal Imax (0), and I_0 equals I0 (1). Imax is
        /// also the default value.
        /// </summary>
        [System.ComponentModel.Description("C учетом максимальной токовой нагрузки")]
        I_1_3 = Imax,
        [System.ComponentModel.Description("C учетом максимальной токовой нагрузки")]
        Whole = Imax,
        [System.ComponentModel.Description("Без учета токовой нагрузки")]
        I_0 = I0
    }
}
