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
        Warning
    }
}
