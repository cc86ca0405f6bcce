using System;
using System.IO;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using SYVIRO.Models;
using SYVIRO.Models.Enums;
using GlobalLibrary;
using GlobalLibrary.Models;

namespace SYVIRO.Controllers
{
    /// <summary>
    /// Контроллер импорта данных концевого оборудования
    /// </summary>
    public class ImportEquipmentController : BaseImportController
    {
        #region Constructors 

        /// <summary>
        /// Only passes dependencies to the base import controller. The constants below choose the
        /// template, the import type and the view.
        /// </summary>
        public ImportEquipmentController(MVLContext context, IServiceProvider service, IMemoryCache cache) : base(context, service, cache) { }

        #endregion

        #region Constants

        /// <summary>
        /// Путь шаблона для загрузки данных
        /// </summary>
        protected override string _templatePath { get { return "~/template/ExcelImport/EquipmentImport.xlsx"; } }

        /// <summary>
        /// Тип загрузки
        /// </summary>
        protected override ETypeImport _typeImport { get { return ETypeImport.Equipment; } }

        /// <summary>
        /// Имя вида загрузки
        /// </summary>
        protected override string _viewPath { get { return "~/Views/Import/EquipmentImport.cshtml"; } }

        #endregion

        #region Public

        /// <summary>
        /// Получить шаблон Excel для импорта концевого оборудования из ДТН
        /// </summary>
        public IActionResult GetTemplateImportEquipmentDtn()
        {
            try
            {
                // The path is virtual, relative to the web root. The download name ends with
                // today's date from ToRusDate, so the name changes from day to day.
                return File("~/template/ExcelImport/EquipmentImportDtn.xlsx",
                    "application/vnd.ms-excel", $"Форма импорта концевого оборудования c ДТН на {DateTime.Now.ToRusDate()}.xlsx");
            }
            catch (Exception exc)
            {
                // Blocks until the log entry is written. The action then returns null instead of a
                // file.
                Logger.AddLogAsync(exc).GetAwaiter().GetResult();
                return null;
            }
        }

        #endregion
    }
}
