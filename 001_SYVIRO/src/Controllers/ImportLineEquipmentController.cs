using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using SYVIRO.Models;
using SYVIRO.Models.Enums;
using GlobalLibrary;
using GlobalLibrary.Models;

namespace SYVIRO.Controllers
{
    /// <summary>
    /// Контроллер импорта концевого оборудования линии по КЧ
    /// </summary>
    public class ImportLineEquipmentController : BaseImportController
    {
        #region Constructors

        /// <summary>
        /// Only passes dependencies to the base import controller. The LineEquipment import type
        /// and its template and view are chosen by the overrides below.
        /// </summary>
        public ImportLineEquipmentController(MVLContext context, IServiceProvider service, IMemoryCache cache) : base(context, service, cache) { }

        #endregion

        #region Constants

        /// <summary>
        /// Путь шаблона для загрузки данных
        /// </summary>
        protected override string _templatePath { get { return "~/template/ExcelImport/LineEquipmentImport.xlsx"; } }

        /// <summary>
        /// Тип загрузки
        /// </summary>
        protected override ETypeImport _typeImport { get { return ETypeImport.LineEquipment; } }

        /// <summary>
        /// Имя вида загрузки
        /// </summary>
        protected override string _viewPath { get { return "~/Views/Import/LineEquipmentImport.cshtml"; } }

        #endregion
    }
}
