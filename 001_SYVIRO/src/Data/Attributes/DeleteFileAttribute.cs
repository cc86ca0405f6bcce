/*
 * Deletes the file on disk that an action served as a VirtualFileResult, once the result has
 * executed. The path is built from the root of a PhysicalFileProvider, or from the web root when
 * the provider is absent or of another kind, joined with the file name after its "~/" is removed.
 * Other result types are ignored, and any failure is swallowed.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using System.IO;

namespace SYVIRO.Data.Attributes
{
    public class DeleteFileAttribute : ActionFilterAttribute
    {
        public override void OnResultExecuted(ResultExecutedContext context)
        {
            // The base behaviour runs first, and the deletion happens only after the result has
            // executed.
            base.OnResultExecuted(context);

            try
            {
                // Получем атрибуты возвращаемого объекта
                if (context.Result is VirtualFileResult result)
                {
                    // Получем проаайдер
                    PhysicalFileProvider physicalPath = result.FileProvider as PhysicalFileProvider;

                    // Получем полный путь к файлу (без провайдера файл отдаётся из wwwroot)
                    string filePath = Path.Combine(physicalPath?.Root ?? context.HttpContext.RequestServices.GetRequiredService<IWebHostEnvironment>().WebRootPath, result.FileName.Replace("~/", ""));

                    // Если файл существует - удаляем
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
            }
            catch { }
        }
    }
}
