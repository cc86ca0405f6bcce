/*
 * Serves the ignored-import-settings screen, building on the base update controller for editing
 * and supplying the grid data. LoadRows forwards to LoadSettingRows with no type filter.
 * LoadSettingRows reads ImportIgnoreSettings without tracking, optionally narrows them by type and
 * projects each one to description, type number, parent id, value and id. It then filters by text,
 * sorts and pages the rows, and returns total pages, page, record count and the page rows as JSON;
 * any exception goes to the base Error result.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using SYVIRO.Models;
using SYVIRO.Models.Enums;
using SYVIRO.Data.Utilities;
using GlobalLibrary;
using GlobalLibrary.Models;

namespace SYVIRO.Controllers
{
    /// <summary>
    /// Контроллер игнорируемых настроек импорта
    /// </summary>
    public class ImportSettingController : BaseUpdateController<ImportIgnoreSetting>
    {
        #region Constructors

        public ImportSettingController(MVLContext context, IViewRenderService service, IMemoryCache cache) : base(context, service, cache) { }

        #endregion

        #region Param

        protected override string _partialViewPath { get { return "Shared/EditDialogs/Import/_editIgnoreSettingPartial"; } }

        protected override string _viewPath { get { return "~/Views/Import/ImportSetting.cshtml"; } }

        #endregion

        #region Pulic

        /// <summary>
        /// isShowDeleted is not passed on, and -1 makes LoadSettingRows keep every type.
        /// </summary>
        public override ActionResult LoadRows(string sidx, string sord, int page, int rows, string searchText, bool isShowDeleted, string searchCol = null)
        {
            return LoadSettingRows(sidx, sord, page, rows, searchText, -1, searchCol);
        }

        /// <summary>
        /// Получить список настоек игнорирования
        /// </summary>
        /// <param name="sidx">Индекс сортировки</param>
        /// <param name="sord">Порядок сортировки</param>
        /// <param name="page">Номер страницы</param>
        /// <param name="rows">Количество строк на странице</param>
        /// <param name="searchText">Значение фильтра</param>
        /// <param name="searchType">Тип для отбора</param>
        /// <param name="searchCol">Колонка в которой производится отбор</param>
        public ActionResult LoadSettingRows(string sidx, string sord, int page, int rows, string searchText, int searchType = -1, string searchCol = null)
        {
            try
            {
                var pageIndex = page;
                var pageSize = rows;

                // -1 keeps every row; any other value must equal the numeric TypeIgnore. ToList
                // pulls the rows into memory, so the text filter, sorting and paging below run on
                // the projected objects rather than in the database.
                var resultRows = _db.ImportIgnoreSettings.AsNoTracking()
                    .Where(x => searchType == -1 ? true : (int)x.TypeIgnore == searchType)
                    .ToList()
                    .Select(x => new
                    {
                        typeIgnore = x.TypeIgnore.GetDescription(),
                        typeId = (int)x.TypeIgnore,
                        parentId = x.ParentID,
                        value = x.Value,
                        id = x.Id
                    });

                // Text search applies only when the grid searches the value column, and both sides
                // are upper-cased so the match ignores case.
                if (searchText.IsNotEmpty() && searchCol.IsNotEmpty() && searchCol == "value")
                {
                    resultRows = resultRows.Where(x => x.value.ToUpper().Contains(searchText.ToUpper()));
                }

                // Counted after the text filter and before paging, so records reports every match,
                // not just the current page.
                var recordCount = resultRows.Count();

                // Any sord other than DESC, in any letter case, sorts ascending, and an sidx not
                // listed below leaves the rows in load order.
                if (sord.ToUpper() == "DESC")
                {
                    switch (sidx)
                    {
                        case "value":
                            resultRows = resultRows.OrderByDescending(s => s.value);
                            break;
                        case "parentId":
                            resultRows = resultRows.OrderByDescending(s => s.parentId);
                            break;
                        // The grid's typeIgnoreId column sorts by the numeric type, not by its
                        // description text.
                        case "typeIgnoreId":
                            resultRows = resultRows.OrderByDescending(s => s.typeId);
                            break;
                    }
                }
                else
                {
                    switch (sidx)
                    {
                        case "value":
                            resultRows = resultRows.OrderBy(s => s.value);
                            break;
                        case "parentId":
                            resultRows = resultRows.OrderBy(s => s.parentId);
                            break;
                        case "typeIgnoreId":
                            resultRows = resultRows.OrderBy(s => s.typeId);
                            break;
                    }
                }
                // For example, 45 records at 20 per page give 2.25, rounded up to 3. No records
                // give 0, which is raised to 1 so the grid still shows one page. A rows value of 0
                // makes this division throw, which ends in Error.
                decimal pageCount = Math.Ceiling((decimal)recordCount / pageSize);
                if (pageCount == 0m) pageCount++;

                // Pages are 1-based: page 3 at 20 per page skips 40 and takes up to 20, so 45
                // records yield records 41 to 45.
                var rowsTakeSkip = resultRows.Skip((pageIndex - 1) * pageSize).Take(pageSize).ToList();
                return Json(new { total = pageCount, page = pageIndex, records = recordCount, rows = rowsTakeSkip });
            }
            catch (Exception exc)
            {
                return Error(exc);
            }
        }

        #endregion
    }
}
