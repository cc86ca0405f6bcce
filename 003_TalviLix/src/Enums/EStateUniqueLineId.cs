/*
 * Whether a line carries a unique id: Identifier is 1, Absent is 2 and Empty is 3.
 */
namespace SYVIRO.Models.Enums
{
    /// <summary>
    /// Values start at 1, so the default 0 names no state.
    /// </summary>
    public enum EStateUniqueLineId
    {

        /// <summary>
        /// Устанавливается конкретный идентификатор
        /// </summary>
        [System.ComponentModel.Description("Установлен")]
        Identifier  = 1,
        /// <summary>
        /// Отсутствует
        /// </summary>
        [System.ComponentModel.Description("Отсутствует")]
        Absent  = 2,
        /// <summary>
        /// Установлен пустой уникальный номер
        /// </summary>
        [System.ComponentModel.Description("Уникальный номер не присвоен")]
        Empty = 3,
        /// <summary>
        /// Notassigned equals Empty (3), and Correct equals Identifier (1).
        /// </summary>
        [System.ComponentModel.Description("Уникальный номер не присвоен")]
        Notassigned = Empty,
        [System.ComponentModel.Description("Установлен")]
        Correct = Identifier
    }
}
