/*
 * Renders a Razor view, found by file path, to a string instead of writing it to the response. The
 * current request's HttpContext and route data supply the action context, so rendering needs an
 * active request. The model is passed in through a fresh ViewData, and TempData comes from the
 * injected provider.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewEngines;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Routing;
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace SYVIRO.Data.Utilities
{
    public interface IViewRenderService
    {
        Task<string> RenderToStringAsync(string viewName, object model);
    }

    /// <summary>
    /// Отрисовка представления (или частичного представления) по пути в строку
    /// </summary>
    public class ViewRenderService : IViewRenderService
    {
        private readonly IRazorViewEngine _viewEngine;
        private readonly ITempDataProvider _tempDataProvider;
        private readonly IHttpContextAccessor _httpContextAccessor;

        public ViewRenderService(IRazorViewEngine viewEngine, ITempDataProvider tempDataProvider, IHttpContextAccessor httpContextAccessor)
        {
            _viewEngine = viewEngine;
            _tempDataProvider = tempDataProvider;
            _httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// A bare name is resolved under ~/Views/ and gets .cshtml appended when missing. For
        /// example, "Mail/Confirm" becomes "~/Views/Mail/Confirm.cshtml", while "~/Views/X.cshtml"
        /// is left unchanged.
        /// </summary>
        public async Task<string> RenderToStringAsync(string viewName, object model)
        {
            var httpContext = _httpContextAccessor.HttpContext;
            // An empty ActionDescriptor is enough here because no real controller action runs;
            // only the request and its route data are taken from the current call.
            var actionContext = new ActionContext(httpContext, httpContext.GetRouteData(), new ActionDescriptor());
            var path = viewName.StartsWith("~/") || viewName.StartsWith("/") ? viewName : "~/Views/" + viewName;
            if (!path.EndsWith(".cshtml"))
            {
                path += ".cshtml";
            }
            // GetView with a null executing path looks the view up by full path alone, so the
            // usual view-location search by name is not used. Passing false marks it as a non-main
            // page.
            var viewResult = _viewEngine.GetView(null, path, false);
            if (!viewResult.Success)
            {
                throw new InvalidOperationException($"Представление {viewName} не найдено");
            }

            using (var writer = new StringWriter())
            {
                // Empty metadata and a new ModelState keep this render apart from the current
                // request's validation state.
                var viewData = new ViewDataDictionary(new EmptyModelMetadataProvider(), new ModelStateDictionary()) { Model = model };
                var viewContext = new ViewContext(actionContext, viewResult.View, viewData,
                    new TempDataDictionary(httpContext, _tempDataProvider), writer, new HtmlHelperOptions());
                await viewResult.View.RenderAsync(viewContext);
                // The writer is read only after RenderAsync finishes, so the string holds the full
                // output.
                return writer.ToString();
            }
        }
    }
}
