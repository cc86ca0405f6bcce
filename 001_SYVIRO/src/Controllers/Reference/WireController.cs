/*
 * Serves the wire reference table with a paged, searchable and sortable grid feed, admin-only
 * editing and bulk deletion, a name-uniqueness check, a check on whether a wire can be deleted,
 * and a calculation of a wire's limits. The two path overrides name the edit dialog partial and
 * the page view. Actions read and write wires through the _db context inherited from
 * BaseUpdateController<Wire>, and no state is kept between requests. Each action wraps its work in
 * try/catch and turns a failure into an Error or BadRequest response instead of letting it
 * propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using GlobalLibrary;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using SYVIRO.Calculate;
using SYVIRO.Calculate.Enums;
using SYVIRO.Data.Utilities;
using SYVIRO.Models;
using SYVIRO.Models.ContractModels;

namespace SYVIRO.Controllers
{
    /// <summary>
    /// BaseUpdateController&lt;Wire&gt; does the common editing; this class adds an admin gate on
    /// edits and its own LoadRows with a wire-specific sort and projection.
    /// </summary>
    public class WireController : BaseUpdateController<Wire>
    {
	    protected override string _partialViewPath => "Shared/EditDialogs/_editWirePartial";

	    protected override string _viewPath => "~/Views/Reference/Wire.cshtml";

		public WireController(MVLContext context, IViewRenderService service, IMemoryCache cache)
            : base(context, service, cache)
        {
        }

	    /// <summary>
	    /// Deletes each wire whose id is in ids, for admins only. An id with no matching row is
	    /// skipped, so a partly stale selection still deletes the rest. Removals are only queued in
	    /// the loop and written by the single SaveChanges, and a failure there comes back through
	    /// Error. Spans are not checked here; IsApplyDelete is the separate check for that.
	    /// </summary>
	    public ActionResult RemoveWire(Guid[] ids)
	    {
		    ActionResult result;
		    try
		    {
			    // The role name is the Description text of ERoles.Admin, so it must equal the role
			    // string assigned to users.
			    if (!User.IsInRole(EnumHelper.GetDescription(SYVIRO.Models.Enums.ERoles.Admin)))
				    return Error("Операция доступна только администратору системы");

			    foreach (var id in ids)
			    {
				    // Each id costs one query; a duplicate id finds the same row again, since
				    // nothing is deleted until SaveChanges.
				    var row = _db.Wires.FirstOrDefault(x => x.Id == id);
				    if (row != null)
					    _db.Wires.Remove(row);
			    }

			    _db.SaveChanges();
			    result = Success();
		    }
		    catch (Exception e)
		    {
			    result = Error(e);
		    }

		    return result;
	    }

	    #region Overrides of BaseUpdateController<Wire>

	    /// <summary>
	    /// Applies the same admin gate as RemoveWire before the inherited edit logic, so for
	    /// non-admins base.EditRow never runs.
	    /// </summary>
	    public override ActionResult EditRow(Wire obj)
	    {
		    if (!User.IsInRole(EnumHelper.GetDescription(SYVIRO.Models.Enums.ERoles.Admin)))
			    return Error("Операция доступна только администратору системы");
			return base.EditRow(obj);
	    }

	    #endregion

	    /// <summary>
	    /// Returns true when no Span has this wire as its WireId. A single referencing span makes
	    /// it false.
	    /// </summary>
	    [HttpGet]
		public JsonResult IsApplyDelete(Guid id)
        {
            try
            {
                var flag = !_db.Spans.Any(x => x.WireId == id);
                return Success(flag);
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Builds one page of the wire grid in a fixed order: filter by one search column, count,
        /// sort by one column, page, then project to the JSON field names the grid reads.
        /// </summary>
        public override ActionResult LoadRows(string sidx, string sord, int page, int rows, string searchText, bool isShowDeleted, string searchCol = null)
        {
            try
            {
                int pageIndex = page;
                int pageSize = rows;

                // AsNoTracking because rows are only read; Include brings TypeWire along so its
                // Brand and Name are present in the in-memory projection below.
                var query = _db.Wires.Include(x => x.TypeWire).AsNoTracking();

                #region Search,Order

                // A filter applies only when both text and column are non-empty; a searchCol other
                // than the two cases falls through the switch with no filter.
                if (searchText.IsNotEmpty() && searchCol.IsNotEmpty())
                {
                    switch (searchCol)
                    {
                        case "name":
                            // Case-insensitive substring match on Name, e.g. "ac" matches "AC-70".
                            query = query.Where(x => x.Name.ToLower().Contains(searchText.ToLower()));
                            break;
                        case "typeWire":
                            // searchText is taken as a TypeWire id, so only wires with exactly
                            // that type id remain; wires without a type are always excluded.
                            query = query.Where(x => x.TypeWireId.HasValue && x.TypeWireId.Value == searchText.ToGuid(false));
                            break;
                    }
                }

                // Counted after filtering but before paging, so it is the filtered total across
                // all pages.
                int totalRecords = query.Count();

                // Only "DESC" in any letter case sorts descending; any other sord, "asc" or empty
                // included, takes the ascending branch. A null sord throws and is returned through
                // Error. An sidx not listed leaves the query unordered.
                if (sord.ToUpper() == "DESC")
                {
                    switch (sidx)
                    {
                        case "nameWire":
                            query = query.OrderByDescending(s => s.Name);
                            break;
                        case "tempMax":
                            query = query.OrderByDescending(s => s.EmergencyHeatingTemperature);
                            break;
                        case "brand":
                            // Wires without a type sort by an empty string, so in descending order
                            // they come last.
                            query = query.OrderByDescending(s => s.TypeWireId.HasValue ? s.TypeWire.Brand : "");
                            break;
                        case "breakingForce":
                            query = query.OrderByDescending(s => s.BrakingForce);
                            break;
                        case "diameterWire":
                            query = query.OrderByDescending(s => s.Diameter);
                            break;
                        case "resistance":
                            query = query.OrderByDescending(s => s.Resistivity20);
                            break;
                        case "specificMassAluminium":
                            query = query.OrderByDescending(s => s.SpecificMassAluminium);
                            break;
                        case "specificMassSteel":
                            query = query.OrderByDescending(s => s.SpecificMassSteel);
                            break;
                        case "squareAluminium":
                            query = query.OrderByDescending(s => s.SquareAluminium);
                            break;
                        case "squareAluminiumRated":
                            query = query.OrderByDescending(s => s.SquareAluminiumRated);
                            break;
                        case "squareSteel":
                            query = query.OrderByDescending(s => s.SquareSteel);
                            break;
                        case "squareSteelRated":
                            query = query.OrderByDescending(s => s.SquareSteelRated);
                            break;
                        case "typeWire":
                            query = query.OrderByDescending(s => s.TypeWireId.HasValue ? s.TypeWire.Name : "");
                            break;
                        case "tempNorm":
                            query = query.OrderByDescending(s => s.PermissibleHeatingTemperature);
                            break;
                        case "numberOfCoils":
                            query = query.OrderByDescending(s => s.NumberOfCoils);
                            break;
						case "ksurface":
							query = query.OrderByDescending(s => s.Ksurface);
							break;
						case "externalWiringCount":
							query = query.OrderByDescending(s => s.ExternalWiringCount);
							break;
						case "externalWiringDiameter":
							query = query.OrderByDescending(s => s.ExternalWiringDiameter);
							break;
						case "typeSurfaceWireName":
							// Orders by the SurfaceType enum value, not by the displayed text
							// "Круглый" or "Витой".
							query = query.OrderByDescending(s => s.SurfaceType);
							break;
					}
                }
                else
                {
                    switch (sidx)
                    {
                        case "nameWire":
                            query = query.OrderBy(s => s.Name);
                            break;
                        case "tempMax":
                            query = query.OrderBy(s => s.EmergencyHeatingTemperature);
                            break;
                        case "brand":
                            // In ascending order the empty string puts wires without a type first.
                            query = query.OrderBy(s => s.TypeWireId.HasValue ? s.TypeWire.Brand : "");
                            break;
                        case "breakingForce":
                            query = query.OrderBy(s => s.BrakingForce);
                            break;
                        case "diameterWire":
                             query = query.OrderBy(s => s.Diameter);
                            break;
                        case "resistance":
                            query = query.OrderBy(s => s.Resistivity20);
                            break;
                        case "specificMassAluminium":
                            query = query.OrderBy(s => s.SpecificMassAluminium);
                            break;
                        case "specificMassSteel":
                            query = query.OrderBy(s => s.SpecificMassSteel);
                            break;
                        case "squareAluminium":
                            query = query.OrderBy(s => s.SquareAluminium);
                            break;
                        case "squareAluminiumRated":
                            query = query.OrderBy(s => s.SquareAluminiumRated);
                            break;
                        case "squareSteel":
                            query = query.OrderBy(s => s.SquareSteel);
                            break;
                        case "squareSteelRated":
                            query = query.OrderBy(s => s.SquareSteelRated);
                            break;
                        case "typeWire":
                            query = query.OrderBy(s => s.TypeWireId.HasValue ? s.TypeWire.Name : "");
                            break;
                        case "tempNorm":
                            query = query.OrderBy(s => s.PermissibleHeatingTemperature);
                            break;
                        case "numberOfCoils":
                            query = query.OrderBy(s => s.NumberOfCoils);
                            break;
						case "ksurface":
							query = query.OrderBy(s => s.Ksurface);
							break;
						case "externalWiringCount":
							query = query.OrderBy(s => s.ExternalWiringCount);
							break;
						case "externalWiringDiameter":
							query = query.OrderBy(s => s.ExternalWiringDiameter);
							break;
						case "typeSurfaceWireName":
							query = query.OrderBy(s => s.SurfaceType);
							break;
						}
                }

                #endregion

                // Ceiling of records / pageSize in decimal: 45 records at 20 per page give 2.25,
                // so 3 pages. Zero records give 0, which is raised to 1 so the grid still reports
                // one empty page. A pageSize of 0 throws DivideByZeroException, which is caught
                // below.
                var totalPages = Math.Ceiling((decimal)totalRecords / pageSize);
                if (totalPages == 0)
                    totalPages += 1;

                // page is 1-based: page 3 with 20 rows skips 40 and takes up to 20, so with 45
                // records it returns 5. ToList runs the query here, and the projection below runs
                // in memory.
                var orderList = query
                    .Skip((pageIndex-1) * pageSize)
                    .Take(pageSize).ToList();

                // The grid reads these field names, and the sidx keys above are separate from
                // them: the type is shown as typeWireName but sorted by the key typeWire.
                // typeSurfaceWireName is "Круглый" only for Round and "Витой" for every other
                // surface type.
                var returnList = orderList.Select(x => new
                    {
                        nameWire = x.Name,
                        brand = x.TypeWireId.HasValue ? x.TypeWire.Brand : "",
                        tempMax = x.EmergencyHeatingTemperature,
                        tempNorm = x.PermissibleHeatingTemperature,
                        breakingForce = x.BrakingForce,
                        diameterWire = x.Diameter,
                        resistance = x.Resistivity20,
                        specificMassAluminium = x.SpecificMassAluminium,
                        specificMassSteel = x.SpecificMassSteel,
                        squareAluminium = x.SquareAluminium,
                        squareAluminiumRated = x.SquareAluminiumRated,
                        squareSteel = x.SquareSteel,
                        squareSteelRated = x.SquareSteelRated,
                        typeWireName = x.TypeWireId.HasValue ? x.TypeWire.Name : "",
                        typeWireId = x.TypeWireId,
						ksurface = x.Ksurface,
						numberOfCoils = x.NumberOfCoils,
						externalWiringCount = x.ExternalWiringCount,
						externalWiringDiameter = x.ExternalWiringDiameter,
						id = x.Id,
						coeffBr = x.CoeffBr,
						typeSurfaceWire = x.SurfaceType,
						typeSurfaceWireName = x.SurfaceType == ESurfaceTypeWire.Round ? "Круглый" : "Витой"
					});

                // total is the decimal page count, page echoes the request, and records is the
                // filtered count.
                return Json(new
                {
                    total = totalPages,
                    page,
                    records = totalRecords,
                    rows = returnList
                });
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Returns 409 Conflict when another wire already has nameObj as its name, ignoring case,
        /// and 200 otherwise. Without an id (a new wire) any match conflicts. With an id the wire
        /// itself is excluded, so saving an edit that keeps the same name passes. Any exception
        /// yields a 400 with no detail.
        /// </summary>
        [HttpGet]
        public virtual ActionResult IsUniqueName(string nameObj, Guid? id)
        {
            try
            {
                if (id == null || !id.HasValue)
                {
                    if (_db.Wires.Any(x => x.Name.ToLower() == nameObj.ToLower()))
                        return StatusCode(409);
                    return Ok();
                }
                if (_db.Wires.Any(x => x.Name.ToLower() == nameObj.ToLower() && x.Id != id.Value))
                    return StatusCode(409);
                return Ok();
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// Runs the wire test calculation for one wire and returns its upper and lower limits as
        /// limWirMax and limWirMin. A current user is required because the calculation logger is
        /// built from the user name and the user's Dc name.
        /// </summary>
        public virtual ActionResult ViewRow(Guid id)
        {
            try
            {
                var user = GetCurrentUser();
                if (user.IsNull())
                    return Error("Не обнаружен пользователь");

                var calcHelper = new LoggerCalculateHelper<MVLContext>(user.GetUserName(), user.Dc.Name, Calculate.Logger.Attributes.ELogLevel.Minimum);
                // The helper is constructed with Minimum and then set to Manual, so it runs at
                // Manual.
                calcHelper.Level = Calculate.Logger.Attributes.ELogLevel.Manual;
                var calc = new CalculateApiN<LoggerCalculateHelper<MVLContext>>(calcHelper);

                var wire = _db.Wires.FirstOrDefault(x => x.Id == id);
                // TestFuncWire takes a WireContract, so the entity is wrapped before the call.
                WireContract wireCont = new WireContract(wire);
                
				calc.TestFuncWire(wireCont, out var limMax, out var limMin);

                return Success(new
                {
                    limWirMax = limMax,
                    limWirMin = limMin
                });

            }
			catch (Exception e)
			{
				return Error(e);
			}
		}
    }
}
