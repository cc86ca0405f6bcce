namespace SYVIRO.Models
{
    /// <summary>
    /// Модель диалога ошибки _LayoutErrorDlg
    /// </summary>
    public class ErrorMessage
    {
        public string ErrorInfo { get; set; }
    }
}
