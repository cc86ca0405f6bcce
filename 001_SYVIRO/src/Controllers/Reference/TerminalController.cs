/*
 * Serves the terminal equipment reference screen on top of BaseUpdateController, reading and
 * writing through the shared _db context. LoadTerminalRows feeds a paged grid that is always
 * limited to one equipment type, with optional search and sort. LoadCurrentTemperatureRows builds
 * one DTN row per ETimeTerminal value, labelled "ДДТН" for NoTimelimit and "АДТН" otherwise.
 * SaveCurrentTemperatureRows routes posted rows by that same label to DTN.Update and commits them
 * in one SaveChanges. IsApplyDelete and IsUniqueName answer checks made before a delete or a save.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using GlobalLibrary;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using SYVIRO.Data.Utilities;
using SYVIRO.Models;
using SYVIRO.Models.BussinessModels;
using SYVIRO.Models.Enums;

#endregion


namespace SYVIRO.Controllers
{
    public class TerminalController : BaseUpdateController<TerminalEquipment>
    {
        #region Properties

        protected override string _partialViewPath => "Shared/EditDialogs/_editTerminalPartial";

        protected override string _viewPath => "~/Views/Reference/TerminalEquipment.cshtml";

        #endregion

        #region Constructors

        public TerminalController(MVLContext context, IViewRenderService service, IMemoryCache cache)
            : base(context, service, cache)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reports true only when no ElementTerminalEquipment row points at this terminal, so a
        /// terminal still used by elements comes back as false; failures are logged and returned
        /// through Error.
        /// </summary>
        public ActionResult IsApplyDelete(Guid id)
        {
            try
            {
                var count = _db.ElementTerminalEquipment.Count(x => x.TerminalEquipmentId == id);
                return Success(count == 0);
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e);
                return Error(e);
            }
        }

        /// <summary>
        /// Returns null; LoadTerminalRows below takes the same paging and search arguments, plus an
        /// equipment type id in place of isShowDeleted.
        /// </summary>
        public override ActionResult LoadRows(string sidx, string sord, int page, int rows, string searchText,
                                              bool isShowDeleted, string searchCol = null)
        {
            return null;
        }


        public ActionResult LoadTerminalRows(string sidx, string sord, int page, int rows, string searchText,
                                             Guid searchType, string searchCol = null)
        {
            try
            {
                // AsNoTracking suits this read-only query, and the two Includes load the related
                // VoltageClass and TypeTerminalEquipment so their names are present in the JSON
                // projection. The type filter is always applied, so a grid with no chosen type
                // shows only rows whose type id matches the value sent.
                var users = _db.TerminalEquipments.AsNoTracking().Include(x => x.VoltageClass)
                               .Include(x => x.TypeTerminalEquipment).Where(x => x.TypeTerminalEquipmentId == searchType);
                // Search applies only when both the column and the text are non-empty; an unknown
                // column name leaves the query unfiltered. Both sides are upper-cased, so "abc"
                // matches "ABC".
                if (searchCol.IsNotEmpty() && searchText.IsNotEmpty())
                {
                    switch (searchCol)
                    {
                        case "name":
                            users = users.Where(x => x.Name.ToUpper().Contains(searchText.ToUpper()));
                            break;
                        case "description":
                            users = users.Where(x => x.Description.ToUpper().Contains(searchText.ToUpper()));
                            break;
                        case "typeTerminalEquipmentName":
                            users = users.Where(
                                x => x.TypeTerminalEquipment.Name.ToUpper().Contains(searchText.ToUpper()));
                            break;
                    }
                }
                // Any sord other than "asc", in any letter case, sorts descending. An sidx outside
                // the four cases leaves the rows unordered; "u" sorts by the voltage class name,
                // which is sent to the client as u1.
                if (sord.ToLower() == "asc")
                {
                    switch (sidx)
                    {
                        case "name":
                            users = users.OrderBy(x => x.Name);
                            break;
                        case "a":
                            users = users.OrderBy(x => x.A);
                            break;
                        case "u":
                            users = users.OrderBy(x => x.VoltageClass.Name);
                            break;
                        case "typeTerminalEquipmentName":
                            users = users.OrderBy(x => x.TypeTerminalEquipment.Name);
                            break;
                    }
                }
                else
                {
                    switch (sidx)
                    {
                        case "name":
                            users = users.OrderByDescending(x => x.Name);
                            break;
                        case "a":
                            users = users.OrderByDescending(x => x.A);
                            break;
                        case "u":
                            users = users.OrderByDescending(x => x.VoltageClass.Name);
                            break;
                        case "typeTerminalEquipmentName":
                            users = users.OrderByDescending(x => x.TypeTerminalEquipment.Name);
                            break;
                    }
                }
                // Count is taken before paging, so records is the filtered total and not the page
                // size. Example: rows=20 and page=3 skip 40 and take 20; with 45 matches,
                // totalPages is Math.Ceiling(45/20m) = 3. A rows value of 0 makes the decimal
                // division throw, and the catch turns that into Error.
                var count = users.Count();
                var pagedUsers = users.Skip((rows)*(page - 1)).Take(rows).ToList();

                return Json(
                    new
                        {
                            data = pagedUsers.Select(
                                x =>
                                new
                                    {
                                        id = x.Id,
                                        name = x.Name,
                                        u1 = x.VoltageClass.Name,
                                        voltageClassId = x.VoltageClassId,
                                        a = x.A,
                                        description = x.Description,
                                        typeTerminalEquipmentId = x.TypeTerminalEquipmentId,
                                        typeTerminalEquipmentName = x.TypeTerminalEquipment.Name
                                    }),
                            records = count,
                            totalPages = Math.Ceiling((decimal) count/rows),
                            page = page
                        });
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e);
                return Error(e);
            }
        }

        /// <summary>
        /// Empty terminalId yields blank rows with A = 0 for a terminal that has not been saved
        /// yet; otherwise the terminal's stored Ddtn and Adtn loads fill the rows. This method
        /// opens its own MVLContext, disposed when the using block ends, instead of _db.
        /// </summary>
        public ActionResult LoadCurrentTemperatureRows(Guid terminalId)
        {
            try
            {
                var list = new List<DTN>();
                if (terminalId == Guid.Empty)
                {
                    foreach (ETimeTerminal time in Enum.GetValues(typeof(ETimeTerminal)))
                    {
                        // Only NoTimelimit is labelled "ДДТН"; every other time value becomes an
                        // "АДТН" row. The labels must stay identical to the strings checked in
                        // SaveCurrentTemperatureRows.
                        if (time == ETimeTerminal.NoTimelimit)
                        {
                            var order = new DTN(new List<CurrentLoad>(), "ДДТН", time, 0);
                            list.Add(order);
                        }
                        else
                        {
                            var order = new DTN(new List<CurrentLoad>(), "АДТН", time, 0);
                            list.Add(order);
                        }
                    }
                }
                else
                {
                    using (var db = new MVLContext())
                    {
                        // When no terminal matches the id, terminal is null and each row receives
                        // 0 as its A value.
                        var terminal = db.TerminalEquipments.FirstOrDefault(x => x.Id == terminalId);
                        var loadP = db.CurrentsLoad.Where(x => x.TerminalEquipmentId == terminalId && x.Type == ETypeTerminalCurrent.Ddtn);
                        var loadA = db.CurrentsLoad.Where(x => x.TerminalEquipmentId == terminalId && x.Type == ETypeTerminalCurrent.Adtn);
                        foreach (ETimeTerminal time in Enum.GetValues(typeof(ETimeTerminal)))
                        {
                            if (time == ETimeTerminal.NoTimelimit)
                            {
                                // Each row gets only the loads for its own time value, taken from
                                // the Ddtn set for NoTimelimit and from the Adtn set for the
                                // others.
                                var order = new DTN(loadP.Where(x => x.Time == time), "ДДТН", time, terminal?.A ?? 0);
                                list.Add(order);
                            }
                            else
                            {
                                var order = new DTN(loadA.Where(x => x.Time == time), "АДТН", time, terminal?.A ?? 0);
                                list.Add(order);
                            }
                        }
                    }
                }
                // Groups the rows by label and then by time id, so each label's time rows appear
                // together in time-id order.
                list = list.OrderBy(x => x.Name).ThenBy(x => x.TimeId).ToList();
                return Json(list.Select(x =>
                                        new
                                            {
                                                name = x.Name,
                                                time = x.Time,
                                                timeId = x.TimeId,
                                                tempM20 = x.TempM20,
                                                tempM15 = x.TempM15,
                                                tempM10 = x.TempM10,
                                                tempM5 = x.TempM5,
                                                temp0 = x.Temp0,
                                                temp5 = x.Temp5,
                                                temp10 = x.Temp10,
                                                temp15 = x.Temp15,
                                                temp20 = x.Temp20,
                                                temp25 = x.Temp25,
                                                temp30 = x.Temp30,
                                                temp35 = x.Temp35,
                                                temp40 = x.Temp40
                                            }));
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }


        /// <summary>
        /// Loads the terminal through _db, hands each posted row to DTN.Update with the current
        /// type that matches its label, and commits once at the end. Rows whose Name is neither
        /// label are skipped without error.
        /// </summary>
        public ActionResult SaveCurrentTemperatureRows(Guid terminalId, IEnumerable<DTN> orders)
        {
            try
            {
                // CurrentLoads is included so the tracked terminal carries its existing loads when
                // DTN.Update receives it.
                var terminal = _db.TerminalEquipments.Include(x => x.CurrentLoads).FirstOrDefault(x => x.Id == terminalId);
                TerminalEquipment newEquipment = null;
                foreach (var order in orders)
                {
                    if (order.Name == "ДДТН")
                    {
                        newEquipment = DTN.Update<CurrentLoad>(terminal, ETypeTerminalCurrent.Ddtn, order, _db);
                    }
                    else if (order.Name == "АДТН")
                    {
                        newEquipment = DTN.Update<CurrentLoad>(terminal, ETypeTerminalCurrent.Adtn, order, _db);
                    }
                }
                
                // One SaveChanges after the loop writes the changes from every row together.
                _db.SaveChanges();
                return Success();
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Answers 409 when another terminal already has the name, compared case-insensitively.
        /// With an id, that record itself is excluded, so saving an existing terminal under its
        /// current name returns 200. Any exception gives 400.
        /// </summary>
        [HttpGet]
        public virtual ActionResult IsUniqueName(string nameObj, Guid? id)
        {
            try
            {
                if (!id.HasValue)
                {
                    if (_db.TerminalEquipments.Any(x => x.Name.ToLower() == nameObj.ToLower()))
                    {
                        return StatusCode(409);
                    }
                }
                else if (_db.TerminalEquipments.Any(x => x.Name.ToLower() == nameObj.ToLower() && x.Id != id.Value))
                {
                    return StatusCode(409);
                }
                return Ok();
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        #endregion
    }
}
