namespace SYVIRO.Calculate.InternalModels
{
    /// <summary>
    /// Groups three results so that one call can return them together.
    /// </summary>
    internal class SigmaRResult
    {
        //расчетное напряжение
        internal float SigmR { get; set; }
        //Эквивалентный вес провода
        internal float Ga { get; set; }
        //условный габарит провода
        internal float GaMas { get; set; }
    }
}
