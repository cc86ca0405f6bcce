namespace SYVIRO.Models.Base
{
    /// <summary>
    /// Интерфейс для сущностей с идентификатором
    /// </summary>
    public interface IIdEntity<TId>
    {
        /// <summary>
        /// Key type is generic; IReference and IAllowableDistance fix it to Guid.
        /// </summary>
        TId Id { get; set; }
    }
}
