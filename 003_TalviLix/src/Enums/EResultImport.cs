/*
 * Import outcomes, implicitly numbered 0 to 3: Success, Error, SuccessWithError and Warning. Every
 * later member is an alias of one of these four and carries the same description.
 */
namespace SYVIRO.Models.Enums
{
    public enum EResultImport
    {
        [System.ComponentModel.Description("Импорт успешно завершился")]
        Success,
        [System.ComponentModel.Description("Импорт не выполнен")]
        Error,
        [System.ComponentModel.Description("Импорт выполнен, но есть не импортированные записи")]
        SuccessWithError,
        [System.ComponentModel.Description("Импорт не выполнен из-за настроек игнорирования")]
        Warning,
        /// <summary>
        /// Because aliases share numbers, Enum.Parse accepts any of them, Cyrillic names included,
        /// and "True" gives Success. ToString of 0 may return any of Success, OK, Ok, True or
        /// Успешно.
        /// </summary>
        [System.ComponentModel.Description("Импорт успешно завершился")]
        OK = Success,
        [System.ComponentModel.Description("Импорт успешно завершился")]
        Ok = Success,
        [System.ComponentModel.Description("Импорт успешно завершился")]
        True = Success,
        [System.ComponentModel.Description("Импорт успешно завершился")]
        Успешно = Success,
        [System.ComponentModel.Description("Импорт не выполнен")]
        Ошибка = Error,
        [System.ComponentModel.Description("Импорт выполнен, но есть не импортированные записи")]
        Импорт_с_ошибкой = SuccessWithError,
        /// <summary>
        /// Info and Trans both equal Warning, which is 3.
        /// </summary>
        [System.ComponentModel.Description("Импорт не выполнен из-за настроек игнорирования")]
        Info = Warning,
        [System.ComponentModel.Description("Импорт не выполнен из-за настроек игнорирования")]
        Trans = Warning
    }
}
