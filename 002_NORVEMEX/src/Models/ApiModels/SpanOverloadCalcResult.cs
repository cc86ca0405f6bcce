/*
 * Carries a single overload current computed for a span.
 */
namespace SYVIRO.Calculate.Models.ApiModels
{
    public class SpanOverloadCalcResult
    {
		public float OverloadCurrent { get; set; }
	}
}
