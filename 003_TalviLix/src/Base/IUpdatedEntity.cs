/*
 * An entity that merges another instance in, compares itself with an old one, and reports whether
 * adding or deleting applies.
 */
namespace SYVIRO.Models.Base
{
    public interface IUpdatedEntity<TEntity> where TEntity : class
    {
        void Update(TEntity entity, bool isImport = false);
        bool IsApplyDelete();
        bool IsApplyAdd();
        bool IsChange(TEntity oldEntity, bool isImport = false);
    }
}
