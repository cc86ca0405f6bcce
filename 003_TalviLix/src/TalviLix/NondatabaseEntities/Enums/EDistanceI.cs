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
        I0
    }
}
