/*
 * Extends ICondition with one mid-span measurement: a size and an altitude.
 */
namespace SYVIRO.Calculate.Contract
{
    public interface IConditionOnePoint : ICondition
    {
        float SizeMidSpan { get; set; }

        float MidAltitude { get; set; }
    }
}
