/*
 * Serves the span import screen on top of the shared import controller, fixed to the Span import
 * type and its own view. Besides the base behaviour, it hands out two extra Excel templates, one
 * for spans measured at one point and one for two points. It also lists the span import types for
 * a selection control.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using SYVIRO.Models;
using SYVIRO.Models.Enums;
using GlobalLibrary;
using GlobalLibrary.Models;

namespace SYVIRO.Controllers
{
    /// <summary>
    /// Контроллер импорта пролета
    /// </summary>
    public class ImportSpanController : BaseImportController
    {
        #region Constructors

        public ImportSpanController(MVLContext context, IServiceProvider service, IMemoryCache cache) : base(context, service, cache) { }

        #endregion

        #region Constants

        /// <summary>
        /// Путь шаблона для загрузки данных
        /// </summary>
        protected override string _templatePath { get { return "~/template/ExcelImport/LineImport.xlsx"; } }

        /// <summary>
        /// Тип загрузки
        /// </summary>
        protected override ETypeImport _typeImport { get { return ETypeImport.Span; } }

        /// <summary>
        /// Имя вида загрузки
        /// </summary>
        protected override string _viewPath { get { return "~/Views/Import/SpanImport.cshtml"; } }

        #endregion

        #region Public

        /// <summary>
        /// Получить шаблон Excel для импорта пролета с одной фалой замеров
        /// </summary>
        public IActionResult GetSpanOnePointTemplateImport()
        {
            // Base of the download name; the current date is appended so each download carries the
            // day it was taken.
            var fName = "Форма импорта пролетов по одному замеру";
            try
            {
                return File("~/template/ExcelImport/SpanOnePointImport.xlsx",
                    "application/vnd.ms-excel", $"{fName} на {DateTime.Now.ToRusDate()}.xlsx");
            }
            catch (Exception exc)
            {
                // The failure is logged synchronously, and null is returned in place of a file.
                Logger.AddLogAsync(exc).GetAwaiter().GetResult();
                return null;
            }
        }
        /// <summary>
        /// Получить шаблон Excel для импорта пролета с двумя фалами замеров
        /// </summary>
        public IActionResult GetSpanTwoPointTemplateImport()
        {
            // Same steps as the one-point template, differing only in the file and the name.
            var fName = "Форма импорта пролетов по двум замерам";
            try
            {
                return File("~/template/ExcelImport/SpanTwoPointImport.xlsx",
                    "application/vnd.ms-excel", $"{fName} на {DateTime.Now.ToRusDate()}.xlsx");
            }
            catch (Exception exc)
            {
                Logger.AddLogAsync(exc).GetAwaiter().GetResult();
                return null;
            }
        }
        /// <summary>
        /// Получить типы пролета для загрузки
        /// </summary>
        public IActionResult GetTypeSpanImports()
        {
            try
            {
                // The keys are the enum's numeric values and the entries are their display texts,
                // as both are used below.
                var items = EnumHelper.GetListParam<ESpanImport>();

                var result = new List<ListItem<int>>();
                foreach (var type in items.Keys)
                {
                    // None is left out so it is never offered as a choice.
                    if (type == (int)ESpanImport.None) continue;
                    result.Add(new ListItem<int>(type, items[type]));
                }
                // Sorted by display text so the list reads alphabetically, whatever the enum
                // order.
                return Success(result.OrderBy(x => x.Text));
            }
            catch (Exception exc)
            {
                return Error(exc);
            }
        }

        #endregion
    }
}
