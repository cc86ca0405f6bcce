/*
 * Wire material with five base values, 0 to 4. Every other name aliases one of them; for example,
 * AC equals AluminiumSteel (3) and ND equals Other (4).
 */
namespace SYVIRO.Calculate.Enums
{
    public enum ETypeWire
    {
        Aluminum,
        Copper,
        Steel,
        AluminiumSteel,
        Other,

        Alluminium = Aluminum,
        Aluminium = Aluminum,
        Alumoniy = Aluminum,
        UNSC = Aluminum,

        // Марки проводов справочника: А, М, С/ПС/ПСО, АС, прочие
        TWIST_M = Aluminum,
        STEP_M = Copper,
        TWO_METAL = Steel,
        AC = AluminiumSteel,
        ND = Other
    }
}
