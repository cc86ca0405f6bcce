namespace SYVIRO.Calculate.Contract
{
    public interface IPointMeasuring
    {
        /// <summary>
        /// Unlike IRelief, which measures from support 1, Distance here counts from the span start.
        /// </summary>
        float Distance { get; set; }    // Расстояние от начала пролёта (м)
        float Height { get; set; }    // Замеренная высота  (м)
        float Altitude { get; set; }    // Абсолютная высота от уровня моря (м)
    }
}
