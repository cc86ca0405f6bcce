/*
 * Serves the wire-type reference table: paged JSON rows for the grid, single and batch edits,
 * removal by id, and checks used before saving or deleting. Each write action finds rows through
 * the inherited _db context, stages changes on tracked entities and commits them with one
 * SaveChanges at the end, turning any exception into an Error result. Both save actions go through
 * UpdateTypeWire, which only stages an insert or update and leaves saving to its caller. The check
 * actions answer with status codes or Success/Error results rather than data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using SYVIRO.Models;
using SYVIRO.Data.Utilities;
using GlobalLibrary;
using Microsoft.Extensions.Caching.Memory;

namespace SYVIRO.Controllers
{
    public class TypeWireController : BaseReferenceController<TypeWire, string>
    {
        protected override string _partialViewPath
        {
            get
            {
                return "Shared/EditDialogs/_editTypeWirePartial";
            }
        }

        protected override string _viewPath
        {
            get
            {
                return "~/Views/Reference/TypeWire.cshtml";
            }
        }

        public TypeWireController(MVLContext context, IViewRenderService service, IMemoryCache cache) : base(context, service, cache)
        { }

        /*         
         *
         *  Роут на удаление типа провода
         *  
         * */
        public ActionResult RemoveTypeWire(Guid[] ids)
        {
            try
            {
                // An id with no matching row is skipped silently; all found rows are removed
                // together by the single SaveChanges after the loop.
                foreach (var id in ids)
                {
                    var obj = _db.TypeWires.FirstOrDefault(x => x.Id == id);

                    if (obj != null)
                        _db.TypeWires.Remove(obj);
                }

                _db.SaveChanges();
                return Success();
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /*         
         *
         *  Роут на редактирование одного типоа провода
         *  
         * */
        public ActionResult SaveEditedTypeWire(TypeWire obj)
        {
            try
            {
                if (obj == null)
                {
                    return Error("Пустая запись о типе провода.");
                }

                UpdateTypeWire(obj);

                _db.SaveChanges();
                return Success();
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /*         
         *
         *  Роут на редактирование типа провода
         *  
         * */
        public ActionResult SaveEditedTypeWires(TypeWire[] objs)
        {
            try
            {
                // A null element ends the request with an error before SaveChanges, so updates
                // staged for earlier elements of the same batch are not written.
                foreach (var item in objs)
                {
                    if (item == null)
                    {
                        return Error("Пустая запись о типе провода.");
                    }

                    UpdateTypeWire(item);
                }

                _db.SaveChanges();
                return Success();
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /*
         *  
         *  Обновление записи
         *  
         * */
        private void UpdateTypeWire(TypeWire obj)
        {
            // Upsert by Id: an existing row gets Name, Brand and IsDel copied onto the tracked
            // entity, otherwise the incoming object is added with its Id as given. Nothing is
            // written until the caller calls SaveChanges.
            var itemObj = _db.TypeWires.FirstOrDefault(x => x.Id == obj.Id);

            if(itemObj!= null)
            {
                itemObj.Name = obj.Name;
                itemObj.Brand = obj.Brand;
                itemObj.IsDel = obj.IsDel;
            }
            else
            {
                _db.TypeWires.Add(obj);
            }
        }

        /*         
         *
         *  Роут на заполнение таблицы
         *  
         * */
        public override ActionResult LoadRows(string sidx, string sord, int page, int rows, string searchText, bool isShowDeleted,string searchCol = null)
        {
            try
            {
                var pageIndex = Convert.ToInt32(page) - 1;
                var pageSize = rows;

                // Only rows whose IsDel equals isShowDeleted are loaded, so the grid shows either
                // live or deleted types, not both. The whole set is pulled into memory and IsDel
                // becomes the string "True" or "False", so the sorting, search and paging below
                // run on the list, not in the database.
                var objs = _db.TypeWires.AsNoTracking().Where(x => x.IsDel == isShowDeleted).Select(x => new { id = x.Id, name = x.Name, brand = x.Brand, isDel = x.IsDel + "" }).OrderBy(x => x.isDel).ToList();

                // Any sord other than DESC, in any letter case, sorts ascending; an unknown sidx
                // keeps the initial order by isDel.
                if (sord.ToUpper() == "DESC")
                {
                    switch (sidx)
                    {
                        case "name": objs = objs.OrderByDescending(s => s.name).ToList(); break;
                        case "brand": objs = objs.OrderByDescending(s => s.brand).ToList(); break;
                        case "isDel": objs = objs.OrderByDescending(s => s.isDel).ToList(); break;
                        default: break;
                    }
                }
                else
                {
                    switch (sidx)
                    {
                        case "name": objs = objs.OrderBy(s => s.name).ToList(); break;
                        case "brand": objs = objs.OrderBy(s => s.brand).ToList(); break;
                        case "isDel": objs = objs.OrderBy(s => s.isDel).ToList(); break;
                        default: break;
                    }
                }

                // Search applies only when searchCol is "name", as a case-insensitive substring
                // match on the name.
                if (searchText.IsNotEmpty() && searchCol == "name")
                {
                    objs = objs.Where(x => x.name.ToLower().Contains(searchText.ToLower())).ToList();
                }

                int totalRecords = objs.Count();
                // Example: 45 records with rows = 20 gives ceiling(2.25) = 3 pages; zero records
                // would give 0, raised to 1 below so the grid still reports one page.
                var totalPages = Math.Ceiling((decimal)totalRecords / (decimal)pageSize);

                if(totalPages == 0)
                    totalPages++;

                // Page is 1-based: page 2 with 20 rows skips 20 items and takes the next 20.
                objs = objs
                .Skip(pageIndex * pageSize)
                .Take(pageSize)
                .ToList();

                // The page field carries the page number as received, since the post-increment
                // yields the value before incrementing.
                var jsonData = new
                {
                    total = totalPages,
                    page = page++,
                    records = totalRecords,
                    rows = objs,
                };

                return Json(jsonData);
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /*         
         *
         *  Добавление или обновление записи записи
         *  
         * */
        public override ActionResult EditRow(TypeWire obj)
        {
            try
            {
                if (obj == null)
                {
                    return Error("");
                }

                // A new record gets a fresh Guid before being added; the Success result returns
                // that Id to the client.
                if (obj.Id.IsEmpty())
                {
                    obj.Id = Guid.NewGuid();
                    _db.TypeWires.Add(obj);
                }
                else
                {
                    // If no row has the given Id, nothing is changed, yet SaveChanges still runs
                    // and Success returns the Id.
                    var editObj = _db.TypeWires.FirstOrDefault(x => x.Id == obj.Id);
                    if (editObj.IsNotNull())
                    {
                        editObj.IsDel = obj.IsDel;
                        editObj.Name = obj.Name;
                        editObj.Brand = obj.Brand;
                    }
                }

                _db.SaveChanges();
                return Success(obj.Id);
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /*         
         *
         *  Проверка на заразирование перед редактированием -> (правка пункта меню)
         *  
         * */
        [HttpGet]
        public ActionResult IsApplyDelete(Guid? id, bool isDel)
        {
            try
            {
                // An Error comes back only when an id is given, at least one wire references this
                // type, and isDel is requested; every other combination, including a missing id,
                // returns Success(true).
                return id.HasValue ? _db.Wires.Any(x => x.TypeWireId == id) && isDel ? Error("Произошла непредвиденная ошибка.") : Success(true) : Success(true);
            }
            catch (Exception)
            {
                return new BadRequestResult();
            }
        }

        /*         
         *
         *  Проверка на уникальность наименования
         *  
         * */
        [HttpGet]
        public ActionResult IsUniqueDisplayName(String nameObj, Guid? id)
        {
            try
            {
               
                // Names are compared ignoring case; with no id (a new record) any match yields 409
                // Conflict, and with an id that record itself is excluded so saving an unchanged
                // name passes with 200. A failing query gives 400.
                if (id == null || id == Guid.Empty)
                {
                    return _db.TypeWires.Any(x => x.Name.ToLower() == nameObj.ToLower()) ? new StatusCodeResult(409) : Ok();
                }
                else
                {
                    return _db.TypeWires.Any(x => x.Name.ToLower() == nameObj.ToLower() && x.Id != id.Value) ? new StatusCodeResult(409) : Ok();
                }

            }
            catch (Exception)
            {
                return new BadRequestResult();
            }
        }


        [HttpGet]
        public ActionResult IsUniqueBrand(String nameObj, Guid? id)
        {
            try
            {
                // Same rule as the name check, applied to Brand: 409 when another record has the
                // same brand ignoring case, 200 otherwise.
                if (id == null || id == Guid.Empty)
                {
                    return _db.TypeWires.Any(x => x.Brand.ToLower() == nameObj.ToLower()) ? new StatusCodeResult(409) : Ok();
                }
                else
                {
                    return _db.TypeWires.Any(x => x.Brand.ToLower() == nameObj.ToLower() && x.Id != id.Value) ? new StatusCodeResult(409) : Ok();
                }

            }
            catch (Exception)
            {
                return new BadRequestResult();
            }
        }
    }
}
