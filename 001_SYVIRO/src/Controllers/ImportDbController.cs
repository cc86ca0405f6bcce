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
    /// Контроллер импортирования проекта ТС из БД старых версий
    /// </summary>
    public class ImportDbController : BaseImportController
    {
        #region Constructors

        /// <summary>
        /// Only passes dependencies to the base import controller. It shares ETypeImport.Equipment
        /// with ImportEquipmentController and differs from it only by its view and by having no
        /// template, since the template path is empty.
        /// </summary>
        public ImportDbController(MVLContext context, IServiceProvider service, IMemoryCache cache) : base(context, service, cache) { }

        #endregion

        #region Constants

        /// <summary>
        /// Путь шаблона для загрузки данных - не требуется
        /// </summary>
        protected override string _templatePath { get { return ""; } }

        /// <summary>
        /// Тип загрузки
        /// </summary>
        protected override ETypeImport _typeImport { get { return ETypeImport.Equipment; } }

        /// <summary>
        /// Имя вида загрузки
        /// </summary>
        protected override string _viewPath { get { return "~/Views/Import/ImportDb.cshtml"; } }

        #endregion
    }
}
