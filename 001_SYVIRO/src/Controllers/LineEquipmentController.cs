/*
 * Supports editing the equipment rows attached to a line at a terminal position and group
 * (branch), stored in the ElementTerminalEquipment set. LoadLineEquipment and
 * GetAllowableTypeEquipment read the rows for one line, position and group and project them into
 * TerminalEquipmentRow. The second of these uses that projection to decide which equipment types
 * can still be offered. EditRow, RemoveRow, RemoveRangeRow, ChangeWorkStatus and
 * ChangeGroupTerminal write through the controller's context and save at once, while IsUniqueCode
 * checks a workplace code in a context of its own. Each action catches exceptions, logs them
 * synchronously and returns Error, except IsUniqueCode, which returns BadRequest.
 */
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using SYVIRO.Models;
using SYVIRO.Data.Utilities;
using GlobalLibrary;
using GlobalLibrary.Models;
using SYVIRO.Models.Enums;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace SYVIRO.Controllers
{
    public class LineEquipmentController : BaseController
    {
        public LineEquipmentController(
            MVLContext context,
            IViewRenderService service,
            IMemoryCache cache)
            : base(context, service, cache)
        {
        }

        /// <summary>
        /// Overrides the base controller's partial view path with the edit dialog for terminal
        /// lines on the line page.
        /// </summary>
        protected override string _partialViewPath => "Shared/EditDialogs/LinePage/_editTerminalLinePartial";

        /// <summary>
        /// Returns JSON rows for one line, position and group; when the caller omits group it
        /// defaults to 1, so only the first branch is returned.
        /// </summary>
        public ActionResult LoadLineEquipment(System.Guid lineId, EPositionTerminal number, int? group = 1)
        {
            try
            {
                // The three Includes are needed because the projection below reads names from the
                // type, equipment and wire navigations, and ToList materializes the rows so the
                // projection runs in memory.
                var data = _db.ElementTerminalEquipment
                    .AsNoTracking()
                    .Include(x => x.TerminalEquipment)
                    .Include(x => x.TypeTerminalEquipment)
                    .Include(x => x.Wire)
                    .Where(x => x.LineId == lineId
                        && x.Position == number
                        && x.Group == group).ToList();
                // A row references either terminal equipment or a wire: EquipmentId and
                // EquipmentName come from TerminalEquipment when its id is set, and from Wire
                // otherwise. Current holds the equipment's A value as text and is empty for wires.
                // All rows share one position, so the order is set by the type name.
                return Json(data.Select(x => new TerminalEquipmentRow
                {
                    Id = x.Id,
                    EquipmentTypeName = x.TypeTerminalEquipment.Name,
                    EquipmentTypeId = x.TypeTerminalEquipmentId,
                    EquipmentId = x.TerminalEquipmentId.HasValue
                        ? x.TerminalEquipmentId
                        : x.WireId,
                    WireId = x.WireId,
                    EquipmentName = x.TerminalEquipmentId.HasValue
                        ? x.TerminalEquipment.Name
                        : x.Wire.Name,
                    CodeWorkingPlace = x.CodeWorkplace,
                    IsWork = x.IsWork,
                    DcName = x.Name,
                    Count = x.Count,
                    Position = x.Position,
                    Current = x.TerminalEquipmentId.HasValue ? x.TerminalEquipment.A.ToString() : ""
                }).OrderBy(x => x.Position).ThenBy(x => x.EquipmentTypeName));
            }
            catch (System.Exception ex)
            {
                // Blocks on the async logger so the log entry is written before the error response
                // is built.
                Logger.AddLogAsync(ex).GetAwaiter().GetResult();
                return Error(ex);
            }
        }

        /// <summary>
        /// Builds the dropdown of equipment types for a row at one line, position and group;
        /// idElement is the row being edited, and null means a new row.
        /// </summary>
        [HttpGet]
        public ActionResult GetAllowableTypeEquipment(
            System.Guid lineId,
            EPositionTerminal number,
            int? group = 1,
            System.Guid? idElement = null)
        {
            try
            {
                var items = new System.Collections.Generic.List<ListItem<System.Guid>>();
                // This is the same query and projection as LoadLineEquipment, minus Current, and
                // it is kept as a list because it is filtered once for each type below.
                var allData = _db.ElementTerminalEquipment
                    .AsNoTracking()
                    .Include(x => x.TerminalEquipment)
                    .Include(x => x.Wire)
                    .Include(x => x.TypeTerminalEquipment)
                    .Where(x => x.LineId == lineId
                        && x.Position == number
                        && x.Group == group)
                    .ToList()
                    .Select(x => new TerminalEquipmentRow
                    {
                        Id = x.Id,
                        EquipmentTypeName = x.TypeTerminalEquipment.Name,
                        EquipmentTypeId = x.TypeTerminalEquipmentId,
                        EquipmentId = x.TerminalEquipmentId.HasValue
                            ? x.TerminalEquipmentId
                            : x.WireId,
                        WireId = x.WireId,
                        EquipmentName = x.TerminalEquipmentId.HasValue
                            ? x.TerminalEquipment.Name
                            : x.Wire.Name,
                        CodeWorkingPlace = x.CodeWorkplace,
                        IsWork = x.IsWork,
                        DcName = x.Name,
                        Count = x.Count,
                        Position = x.Position
                })
                    .ToList();
                // current stays null when idElement is null or does not match a row of this line,
                // position and group.
                var current = allData.FirstOrDefault(x => x.Id == idElement);

                // Goes through every type in the table, deleted ones (IsDel) included.
                foreach (var type in _db.TypeTerminalEquipments)
                {
                    var exists = allData.Where(x => x.EquipmentTypeId == type.Id
                        && x.Position == number);

                    // A type is offered when it is not deleted and no row at this position uses it
                    // yet, or when it is deleted but belongs to the row being edited. Example:
                    // rows use types A and B, the edited row is of type A, and type C is free;
                    // only C passes here, and A is added by the block below.
                    if ((exists.Count() <= 0
                        && !type.IsDel)
                        || (type.IsDel
                            && current != null
                            && (current.EquipmentTypeId == type.Id)))
                    {
                        items.Add(new ListItem<System.Guid>(type.Id, type.Name));
                    }
                }

                // Keeps the edited row's own type in the list, because the check above filters out
                // a non-deleted type once that row already uses it.
                if (current != null
                   && !items.Any(x => x.Id == current.EquipmentTypeId))
                {
                    var elem = allData.FirstOrDefault(x => x.Id == idElement);

                    items.Add(new ListItem<System.Guid>(elem.EquipmentTypeId, elem.EquipmentTypeName));
                }

                // Puts the placeholder with an empty Guid first, so the dropdown opens with no
                // type selected.
                items.Insert(0, new ListItem<System.Guid>(System.Guid.Empty, "Выберите"));

                return Success(items);
            }
            catch (System.Exception ex)
            {
                Logger.AddLogAsync(ex).GetAwaiter().GetResult();
                return Error(ex);
            }
        }

        /// <summary>
        /// Deletes one row by id; an id with no row still returns Success(null).
        /// </summary>
        public virtual ActionResult RemoveRow(System.Guid id)
        {
            try
            {
                var obj = _db.ElementTerminalEquipment.FirstOrDefault(x => x.Id == id);

                if (obj.IsNotNull())
                {
                    _db.Remove(obj);
                    _db.SaveChanges();
                }

                return Success(null);
            }
            catch (System.Exception ex)
            {
                Logger.AddLogAsync(ex).GetAwaiter().GetResult();
                return Error(ex);
            }
        }

        /// <summary>
        /// Creates a row when obj.Id is empty and otherwise updates the stored one; either way it
        /// returns the row id, which for a new row is generated here.
        /// </summary>
        public virtual ActionResult EditRow(SYVIRO.Models.TerminalEquipmentRow obj)
        {
            try
            {
                if (obj == null)
                    return Error("");

                // Whether EquipmentId names a wire decides which foreign key gets it, and the
                // other key is set to null so a row holds only one. An id not found among the
                // wires is stored as terminal equipment.
                bool equipIsWire = _db.Wires.AsNoTracking().Any(x => x.Id == obj.EquipmentId);

                // new record
                if (GlobalLibrary.GuidExtension.IsEmpty(obj.Id))
                {
                    // The id is set on the incoming obj so that Success below returns the same
                    // value that was stored.
                    obj.Id = System.Guid.NewGuid();
                    _db.ElementTerminalEquipment.Add(new SYVIRO.Models.ElementTerminalEquipment()
                    {
                        Id = obj.Id,
                        LineId = obj.LineId,
                        Position = obj.Position,
                        TerminalEquipmentId = equipIsWire ? null : obj.EquipmentId,
                        WireId = equipIsWire ? obj.EquipmentId : null,
                        CodeWorkplace = obj.CodeWorkingPlace,
                        Count = obj.Count,
                        Group = obj.Group,
                        IsWork = obj.IsWork,
                        TypeTerminalEquipmentId = obj.EquipmentTypeId,
                        Name = obj.DcName
                    });
                }
                else
                {
                    // This lookup is tracked, so the assignments below are written by the
                    // SaveChanges after the branch.
                    var equip = _db.ElementTerminalEquipment.FirstOrDefault(x => x.Id == obj.Id);

                    if (equip.IsNotNull())
                    {
                        equip.LineId = obj.LineId;
                        equip.Position = obj.Position;
                        equip.TerminalEquipmentId = equipIsWire ? null : obj.EquipmentId;
                        equip.WireId = equipIsWire ? obj.EquipmentId : null;
                        equip.Id = obj.Id;
                        equip.CodeWorkplace = obj.CodeWorkingPlace;
                        equip.Count = obj.Count;
                        equip.Group = obj.Group;
                        equip.Name = obj.DcName;
                        equip.IsWork = obj.IsWork;
                        equip.TypeTerminalEquipmentId = obj.EquipmentTypeId;
                    }
                    else
                    {
                        // Returns before SaveChanges, so nothing is written.
                        return Error("Не найдено оборудование для редактирования");
                    }
                }

                _db.SaveChanges();
                return Success(obj.Id);
            }
            catch (System.Exception ex)
            {
                Logger.AddLogAsync(ex).GetAwaiter().GetResult();
                return Error(ex);
            }
        }

        /// <summary>
        /// Sets IsWork on one row; an id with no row changes nothing and still returns
        /// Success(true).
        /// </summary>
        public ActionResult ChangeWorkStatus(System.Guid id, bool status)
        {
            try
            {
                var obj = _db.ElementTerminalEquipment.FirstOrDefault(x => x.Id == id);

                if (obj.IsNotNull())
                {
                    obj.IsWork = status;
                }
                _db.SaveChanges();
                return Success(true);
            }
            catch (System.Exception ex)
            {
                Logger.AddLogAsync(ex).GetAwaiter().GetResult();
                return Error(ex);
            }
        }

        public ActionResult RemoveRangeRow(System.Guid[] ids)
        {
            try
            {
                // A null array is treated as nothing to delete and returns success.
                if (ids == null)
                    return Success(true);

                // The query is not run here; RemoveRange enumerates it, and ids with no matching
                // row add nothing to the removal.
                var objs = _db.ElementTerminalEquipment.Where(x => ids.Any(id => id == x.Id));

                _db.ElementTerminalEquipment.RemoveRange(objs);
                _db.SaveChanges();
                return Success(true);
            }
            catch (System.Exception ex)
            {
                Logger.AddLogAsync(ex).GetAwaiter().GetResult();
                return Error(ex);
            }
        }

        /// <summary>
        /// Метод для смены/установки ветки в оборудовании на КЛ.
        /// </summary>
        /// <param name="elemTerminalId">Идентификатор оборудования КЛ.</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ChangeGroupTerminal(System.Guid elemTerminalId)
        {
            try
            {
                if (elemTerminalId.IsEmpty())
                {
                    return Error("Не передано оборудование");
                }

                var obj = _db.ElementTerminalEquipment.FirstOrDefault(x => x.Id == elemTerminalId);

                if (obj.IsNull())
                {
                    return Error("Не удалось обнаружить оборудование в БД, попробуйте повторить операцию позже");
                }

                // Toggles the branch: a row in group 2 moves to 1, and any other value, 1
                // included, moves to 2.
                obj.Group = obj.Group == 2 ? 1 : 2;
                _db.SaveChanges();

                return Success("Ветка успешно изменена");
            }
            catch (System.Exception ex)
            {
                Logger.AddLogAsync(ex).GetAwaiter().GetResult();
                return Error(ex);
            }
        }

        /// <summary>
        /// Returns 200 when the code is unused or is used by the row with the given id, 409 when
        /// another row holds it, and 400 on any exception.
        /// </summary>
        [HttpGet]
        public ActionResult IsUniqueCode(string code, System.Guid? id)
        {
            try
            {
                // Uses a context of its own instead of _db, and it is disposed at the end of the
                // using block.
                using (var ctx = new MVLContext())
                {
                    // An empty Guid is treated like no id, as for a new row.
                    if (id.IsEmpty())
                    {
                        id = null;
                    }

                    // Only the first row with this code is checked. Example: if row X holds the
                    // code, id = X gives 200, while id = Y or no id gives 409.
                    var elementTerminal = ctx.ElementTerminalEquipment
                        .AsNoTracking()
                        .FirstOrDefault(x => x.CodeWorkplace == code);
                    if (elementTerminal == null)
                    {
                        return Ok();
                    }

                    if (!id.HasValue || !id.HasValue)
                    {
                        return StatusCode(409);
                    }

                    if (elementTerminal.Id == id.Value)
                    {
                        return Ok();
                    }

                    return StatusCode(409);
                }
            }
            catch
            {
                return BadRequest();
            }
        }
    }
}
