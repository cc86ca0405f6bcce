using System.ComponentModel;

namespace SYVIRO.Models.Base
{
    /// <summary>
    /// Логическое удаление записи
    /// </summary>
    public interface IDeleted
    {
        /// <summary>
        /// DefaultValue is metadata only; it does not set the initial value.
        /// </summary>
        [DefaultValue(false)]
        bool IsDel { get; set; }
    }
}
