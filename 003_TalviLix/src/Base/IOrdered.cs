namespace SYVIRO.Models.Base
{
    /// <summary>
    /// Упорядоченная сущность
    /// </summary>
    public interface IOrdered
    {
        /// <summary>
        /// Nullable, so ordering code must decide where entities without a number go.
        /// </summary>
        int? SortNumber { get; set; }
    }
}
