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
    /// Контроллер импорта провода
    /// </summary>
    public class ImportWireController : BaseImportController
    {
        #region Constructors

        public ImportWireController(MVLContext context, IServiceProvider service, IMemoryCache cache) : base(context, service, cache) { }

        #endregion

        #region Constants

        /// <summary>
        /// Путь шаблона для загрузки данных
        /// </summary>
        protected override string _templatePath { get { return "~/template/ExcelImport/WireImport.xlsx"; } }

        /// <summary>
        /// Тип загрузки
        /// </summary>
        protected override ETypeImport _typeImport { get { return ETypeImport.Wire; } }

        /// <summary>
        /// Имя вида загрузки
        /// </summary>
        protected override string _viewPath { get { return "~/Views/Import/WireImport.cshtml"; } }

        #endregion
    }
}
