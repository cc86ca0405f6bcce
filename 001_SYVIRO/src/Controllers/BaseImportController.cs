/*
 * Gives import pages a shared base: each concrete controller supplies a view path, an Excel
 * template path and an import type, and inherits an Index action that renders that view plus an
 * action that downloads the template. ImportAllowDistanceController is one such subclass,
 * returning constant paths for the allowed-distance page and template. The abstract properties are
 * read only when an action runs.
 */
using System;
using DbCustomLogger;
using GlobalLibrary;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using SYVIRO.Controllers.RenderView;
using SYVIRO.Models;
using SYVIRO.Models.Enums;

namespace SYVIRO.Controllers {
	public abstract class BaseImportController : BaseController {
		protected abstract string _viewPath { get; }
		protected abstract string _templatePath { get; }
		protected abstract ETypeImport _typeImport { get; }
		public BaseImportController(MVLContext context, IServiceProvider service, IMemoryCache cache)
			: base(context, service, cache) { }

		public IActionResult Index() {
			return View(_viewPath);
		}

		public IActionResult GetTemplateImport() {
			var filename = "";
			try
			{
				// Maps _typeImport to a Russian file-name prefix; a type with no case here leaves
				// the prefix empty, so the download name then begins with " на ".
				switch (_typeImport)
				{
					case ETypeImport.Department:
						filename = "Форма импорта подразделений";
						break;
					case ETypeImport.LineRegion:
						filename = "Форма импорта линий";
						break;
					case ETypeImport.Span:
						filename = "Форма импорта пролетов";
						break;
					case ETypeImport.TypeLine:
						filename = "Форма импорта классов напряжений";
						break;
					case ETypeImport.Wire:
						filename = "Форма импорта проводов";
						break;
					case ETypeImport.AllowDistance:
						filename = "Форма импорта допустимых габаритов";
						break;
					case ETypeImport.EndEquipment:
						filename = "Форма импорта концевого оборудования";
						break;
					case ETypeImport.EndEquipmentLine:
						filename = "Форма импорта концевого оборудования линии";
						break;
				}
				// The served file is always _templatePath; only the suggested name varies, e.g.
				// Wire gives "Форма импорта проводов на " plus the ToRusDate text and ".xlsx".
				return File(_templatePath, "application/vnd.ms-excel", filename + " на " + DateTime.Now.ToRusDate() + ".xlsx");
			}
			catch (Exception ex)
			{
				// Logging is waited on synchronously, and the action then returns null in place of
				// a file result.
				Logger.AddLogAsync(ex).GetAwaiter().GetResult();
				return null;
			}
		}
	}

	public class ImportAllowDistanceController : BaseImportController {
		public ImportAllowDistanceController(MVLContext context, IServiceProvider service, IMemoryCache cache)
			: base(context, service, cache) { }

		protected override string _templatePath { get { return "~/template/ExcelImport/AllowDistanceImport.xlsx"; } }
		protected override ETypeImport _typeImport { get { return ETypeImport.AllowDistance; } }
		protected override string _viewPath { get { return "~/Views/Import/AllowDistanceImport.cshtml"; } }

	}
}
