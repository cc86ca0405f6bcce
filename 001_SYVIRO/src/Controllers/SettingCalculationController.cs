/*
 * Lists the normative documents for the calculation-settings page and stores the one chosen as the
 * default in CalculateSetting.PueVersionDefault. GetPueVersions reads that value to decide which
 * list item is selected, and SaveSetting overwrites it, so the two actions share it as state.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using GlobalLibrary;
using GlobalLibrary.Models;
using Microsoft.Extensions.Caching.Memory;

namespace SYVIRO.Controllers
{
    public class SettingCalculationController : BaseController
    {
        public SettingCalculationController(MVLContext context, IServiceProvider service, IMemoryCache cache) : base(context, service, cache)
        {
        }
        public IActionResult Index()
        {
            return View("SettingCalculation");
        }

        [HttpGet]
        public ActionResult GetPueVersions()
        {
            try
            {
                var list = _db.NormativeDocuments.OrderBy(x => x.Name).Select(x => new ListItem<Guid>(x.Id, x.Name)).ToList();
                // Placed at index 0 so "Нет" comes before the name-sorted documents, and its
                // Guid.Empty id makes sure the fallback below always finds an item.
                list.Insert(0, new ListItem<Guid>(Guid.Empty, "Нет"));
                // If the stored default matches no document, "Нет" is selected. A default of
                // Guid.Empty matches the inserted item in this first branch anyway.
                if (list.FirstOrDefault(x => x.Id == CalculateSetting.PueVersionDefault) != null)
                    list.FirstOrDefault(x => x.Id == CalculateSetting.PueVersionDefault).Select = true;
                else
                    list.FirstOrDefault(x => x.Id == Guid.Empty).Select = true;

                return Success(list);
            }
            catch
            {
                return Error("Произошла непредвиденная ошибка.");
            }
        }

        /// <summary>
        /// Сохранить настройки
        /// </summary>
        /// <param name="parametrs">
        ///     "pue" = "Guid" - версия нормативки
        /// </param>
        [HttpGet]
        public ActionResult SaveSetting(Dictionary<string, string> parametrs)
        {
            try
            {
                Guid pue = Guid.Empty;
                // If the "pue" key is missing or its value does not parse, the stored default
                // stays as it was and the call still reports success. A value of all zeros parses
                // to Guid.Empty, which GetPueVersions then shows as "Нет".
                if (parametrs.ContainsKey("pue") && Guid.TryParse(parametrs["pue"], out pue))
                {
                    CalculateSetting.PueVersionDefault = pue;
                }

                return Success();
            }
            catch
            {
                return Error("Произошла непредвиденная ошибка.");
            }
        }
    }
}
