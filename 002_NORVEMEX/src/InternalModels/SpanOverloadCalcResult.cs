namespace BrataVo.Models.ApiModels
{
    public class SpanOverloadCalcResult
    {
		public float OverloadCurrent { get; set; }
	}
}
