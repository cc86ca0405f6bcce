using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace SYVIRO.Controllers.RenderView
{
    /// <summary>
    /// Записывает исключение действия в журнал ошибок и показывает страницу ошибки
    /// </summary>
    public class ExceptionHandlerAttribute : ExceptionFilterAttribute
    {
        public override void OnException(ExceptionContext context)
        {
            // Waits for the log write, then replaces the result with the Error view.
            // ExceptionHandled stops the exception from propagating further.
            Logger.AddLogAsync(context.Exception).GetAwaiter().GetResult();
            context.Result = new ViewResult { ViewName = "Error" };
            context.ExceptionHandled = true;
        }
    }
}
