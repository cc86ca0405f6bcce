/*
 * Air condition kind. Dust, Town and PollutedIndustry all alias Dirty (0).
 */
namespace SYVIRO.Calculate.Enums
{
    public enum ETypeAir
    {
        Dirty,

        Sunny,

        Polluted,

        Other,

        Dust = Dirty,
        Town = Dirty,
        PollutedIndustry = Dirty,
        NotInclude = Other
    }
}
