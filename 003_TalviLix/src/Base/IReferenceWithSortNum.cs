namespace SYVIRO.Models.Base
{
    /// <summary>
    /// Справочник с порядковым номером для кастомной сортировки
    /// </summary>
    public interface IReferenceWithSortNum<TName> : IReference<TName>, IOrdered
    {
    }
}
