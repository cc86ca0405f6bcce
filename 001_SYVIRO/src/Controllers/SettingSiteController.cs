/*
 * Reads and writes the site-wide values held in SiteSettings: name, version, three log-clearing
 * periods and a list of e-mail addresses. GetSettingSiteValue and SaveSettingSiteValue use the
 * same keys, "Name", "Version", "ErrorLog", "CalcLog", "ImportLog" and "Emails", so a dictionary
 * read from one can be sent back to the other. Both wrap their work in a catch that returns the
 * same generic error, but only the save logs the exception.
 */
using GlobalLibrary;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Generic;


namespace SYVIRO.Controllers
{
    /// <summary>
    /// Контроллер для работы с настройками сайта.
    /// </summary>
    public class SettingSiteController : BaseController
    {
        /// <summary>
        ///  Конструктор контроллера.
        /// </summary>
        public SettingSiteController(MVLContext context, IServiceProvider service, IMemoryCache cache) : base(context, service, cache)
        {
        }

        /// <summary>
        /// Начальная страница
        /// </summary>
        public IActionResult Index()
        {
            return View("SettingSite");
        }
        
        /// <summary>
        /// Получить значение настроек.
        /// </summary>
        /// <returns>Словарь значений настроек где ключ - название настройки</returns>
        public ActionResult GetSettingSiteValue()
        {
            try
            {
                // Each key is added once, so Add cannot fail on a duplicate. A null Emails array
                // makes string.Join throw, and that ends in the generic error.
                Dictionary<string, string> result = new Dictionary<string, string>();

                result.Add("Name", SiteSettings.Name);
                result.Add("Version", SiteSettings.Version);
                result.Add("ErrorLog", SiteSettings.PeriodErrorClear.ToString() ?? "");
                result.Add("CalcLog", SiteSettings.PeriodCalcClear.ToString() ?? "");
                result.Add("ImportLog", SiteSettings.PeriodImportClear.ToString() ?? "");
                // Joined with "; " so the save split below reads it back. For example,
                // {"a@x","b@y"} becomes "a@x; b@y", which splits again to the same two addresses.
                result.Add("Emails", string.Join("; ", SiteSettings.Emails));

                return Success(result);
            }
            catch
            {
                return Error("Произошла непредвиденная ошибка.");
            }
        }

        /// <summary>
        /// Сохранить настройки сайта.
        /// </summary>
        /// <param name="data">Словарь значений настроек где ключ - название настройки</param>
        public ActionResult SaveSettingSiteValue(Dictionary<string, string> data)
        {
            try
            {
                // Each setting changes only when its key is present, so a caller can send just the
                // values it wants to change.
                if (data.ContainsKey("Name"))
                {
                    SiteSettings.Name = data["Name"];
                }

                if (data.ContainsKey("Version"))
                {
                    SiteSettings.Version = data["Version"];
                }

                if (data.ContainsKey("ErrorLog"))
                {
                    // The same ToInt(90) conversion is used for all three periods.
                    SiteSettings.PeriodErrorClear = data["ErrorLog"].ToInt(90);
                }

                if (data.ContainsKey("CalcLog"))
                {
                    SiteSettings.PeriodCalcClear = data["CalcLog"].ToInt(90);
                }

                if (data.ContainsKey("ImportLog"))
                {
                    SiteSettings.PeriodImportClear = data["ImportLog"].ToInt(90);
                }

                if (data.ContainsKey("Emails"))
                {
                    // A null value becomes an empty list. Separators may be mixed and repeated,
                    // because empty pieces are dropped: "a@x, b@y;;c@z" gives three addresses.
                    SiteSettings.Emails = (data["Emails"] ?? "").Split(new[] { ';', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                }

                return Success();
            }
            catch (Exception ex)
            {
                // Blocks until the log call finishes, so the error response is returned only after
                // the exception has been handed to the logger.
                Logger.AddLogAsync(ex).GetAwaiter().GetResult();
                return Error("Произошла непредвиденная ошибка.");
            }
        }
    }
}
