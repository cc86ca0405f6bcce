namespace SYVIRO.Calculate.Models.Internal
{
    /// <summary>
    /// пролеты
    /// </summary>
    internal class SpanGroundMin
    {
        /// <summary>
        /// минимальное расстояние до земли (m)
        /// </summary>
        public float HMin { get; set; }
        /// <summary>
        /// абсцисса точки минимального просвета
        /// </summary>
        public float LMin { get; set; }
    }
}
