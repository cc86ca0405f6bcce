/*
 * Serves reference data as JSON for lookup lists. Each action reads one table of the context `_db`
 * from BaseController without change tracking, usually drops rows flagged IsDel, sorts them, and
 * projects each row into an anonymous object or a `ListItem` pair of id and label. Two actions
 * query nothing and build fixed lists from enum values. Results go out through `Json`, `Success`
 * or `Error` from the base class. Every action catches its own exceptions. The actions share only
 * the injected context and keep no state between calls.
 */
using SYVIRO.Calculate.Enums;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using SYVIRO.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using GlobalLibrary;
using GlobalLibrary.Models;
using Microsoft.Extensions.Caching.Memory;
using MvlHelper;

namespace SYVIRO.Controllers
{
    public class ReferenceController : BaseController
    {
        /// <summary>
        /// All three dependencies go straight to the base class, and the controller adds no fields
        /// of its own.
        /// </summary>
        public ReferenceController(MVLContext context, IServiceProvider service, IMemoryCache cache) : base(context, service, cache)
        {
        }

        /// <summary>
        /// Returns wire types not marked deleted, sorted by name. Name is copied into both nameType
        /// and displayName, so the sort key and both labels are the same text.
        /// </summary>
        public JsonResult GetTypeWires()
        {
            try
            {
                var items = _db.TypeWires
                    .AsNoTracking()
                    .Where(x => !x.IsDel)
                    .Select(x => new
                    {
                        x.Id,
                        nameType = x.Name,
                        displayName = x.Name,
                        isDel = x.IsDel
                    })
                    .OrderBy(x => x.displayName);
                // `ToArray` runs the query here, inside the try, so database failures reach the
                // catch block.
                return Json(items.ToArray());
            }
            catch (Exception ex)
            {
                // Unlike the other actions, this one blocks on the async logger and then returns a
                // fixed message instead of handing the exception to `Error`.
                Logger.AddLogAsync(ex).GetAwaiter().GetResult();
                return Error("Ошибка");
            }
        }

        /// <summary>
        /// Returns one row per wire with no IsDel filter, so every wire is listed. Brand and type
        /// name come through the TypeWire navigation inside the projection. The measurement fields
        /// are concatenated with an empty string, so they reach the client as strings rather than
        /// numbers.
        /// </summary>
        public JsonResult GetWireRows()
        {
            try
            {
                var items = _db.Wires
                    .AsNoTracking()
                    .Select(x => new
                    {
                        nameWire = x.Name,
                        tempMax = x.EmergencyHeatingTemperature,
                        tempNorm = x.PermissibleHeatingTemperature,
                        brand = x.TypeWire.Brand,
                        brakingForce = x.BrakingForce,
                        diameterWire = x.Diameter + "",
                        resistance = x.Resistivity20 + "",
                        specificMassAluminium = x.SpecificMassAluminium + "",
                        specificMassSteel = x.SpecificMassSteel + "",
                        squareAluminium = x.SquareAluminium + "",
                        squareAluminiumRated = x.SquareAluminiumRated + "",
                        squareSteel = x.SquareSteel + "",
                        squareSteelRated = x.SquareSteelRated + "",
                        typeWire = x.TypeWire.Name,
                        typeWireId = x.TypeWireId,
                        id = x.Id
                    })
                    .OrderBy(x => x.nameWire);
                // Materialising here keeps query execution inside the try block.
                return Json(items.ToArray());
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        [HttpGet]
        public JsonResult GetListNamesWire()
        {
            try
            {
                // Lists every wire as an id and name pair, again without an IsDel filter. Sorting
                // happens before the projection, on the entity's Name.
                var result = _db.Wires
                    .AsNoTracking()
                    .OrderBy(x => x.Name)
                    .Select(x => new ListItem<Guid>(x.Id, x.Name));
                // `ToList` forces the query to run before `Success` is called.
                return Success(result.ToList());
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        [HttpGet]
        public JsonResult GetListTypeWire()
        {
            try
            {
                // Both branches of the conditional yield x.Name, so the label is Name whether or
                // not it is empty.
                var result = _db.TypeWires
                    .AsNoTracking()
                    .Where(x => !x.IsDel)
                    .OrderBy(x => x.Name)
                    .Select(x => new ListItem<Guid>(x.Id, string.IsNullOrEmpty(x.Name) ? x.Name : x.Name));
                return Success(result.ToList());
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        [HttpGet]
        public JsonResult GetListNamesEnvironment()
        {
            try
            {
                var result = _db.TypeTerrains
                    .AsNoTracking()
                    .Where(x => !x.IsDel)
                    .OrderBy(x => x.Name)
                    .Select(x => new ListItem<Guid>(x.Id, x.Name));
                // Here the query itself, not a list, is passed to `Success`. Whether it executes
                // inside this try depends on how `Success` consumes it.
                return Success(result);
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        [HttpGet]
        public JsonResult GetListNamesTerrainWind()
        {
            try
            {
                var result = _db.TypeTerrainForWind
                    .AsNoTracking()
                    .Where(x => !x.IsDel)
                    .OrderBy(x => x.Name)
                    .Select(x => new ListItem<Guid>(x.Id, x.Name));
                return Success(result);
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        /// <summary>
        /// Non-deleted barrier types as id and name pairs, ordered by name.
        /// </summary>
        public JsonResult GetListTypeBarrier()
        {
            try
            {
                var result = _db.TypeBarriers
                    .AsNoTracking()
                    .Where(x => !x.IsDel)
                    .OrderBy(x => x.Name).Select(x => new ListItem<Guid>(x.Id, x.Name));
                return Success(result);
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        [HttpGet]
        public JsonResult GetListClassVoltage()
        {
            try
            {
                // Ordering comes before the IsDel filter, which gives the same result as filtering
                // first. Appending an empty string turns Name into string label text.
                var result = _db.VoltageClasses
                    .AsNoTracking()
                    .OrderBy(x => x.Name)
                    .Where(x => !x.IsDel)
                    .Select(x => new ListItem<Guid>(x.Id, x.Name + ""));
                return Success(result);
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        [HttpGet]
        public JsonResult GetListDistanceCurrentNorming()
        {
            try
            {
                // A fixed two-item list. Each id is the enum value cast to int, and each label is
                // that value's `GetDescription` text, so adding an enum member does not add it
                // here.
                var result = new List<ListItem<int>>()
                {
                    new ListItem<int>((int) EDistanceCurrentNorming.перепадНапряжения, EDistanceCurrentNorming.перепадНапряжения.GetDescription()),
                    new ListItem<int>((int) EDistanceCurrentNorming.равномернаяПлотностьТока, EDistanceCurrentNorming.равномернаяПлотностьТока.GetDescription())
                };
                return Success(result);
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        [HttpGet]
        public JsonResult GetListDistanceTemperatureNorming()
        {
            try
            {
                // Four fixed temperature options, listed in the order written here rather than
                // sorted by label.
                var result = new List<ListItem<int>>()
                {
                    new ListItem<int>((int) EDistanceTemperatureNorming.термическаяСтойкость, EDistanceTemperatureNorming.термическаяСтойкость.GetDescription()),
                    new ListItem<int>((int) EDistanceTemperatureNorming.аварийныйНагрев, EDistanceTemperatureNorming.аварийныйНагрев.GetDescription()),
                    new ListItem<int>((int) EDistanceTemperatureNorming.послеАварийныйНагрев, EDistanceTemperatureNorming.послеАварийныйНагрев.GetDescription()),
                    new ListItem<int>((int) EDistanceTemperatureNorming.предельнодопустимыйНагрев, EDistanceTemperatureNorming.предельнодопустимыйНагрев.GetDescription())
                };
                return Success(result);
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        [HttpGet]
        public JsonResult GetListAirPolution()
        {
            try
            {
                // Sorted by SortNumber instead of by name, so the stored ordering controls how the
                // list appears.
                var result = _db.TypeAirPolutions
                    .AsNoTracking()
                    .OrderBy(x => x.SortNumber)
                    .Where(x => !x.IsDel)
                    .Select(x => new ListItem<Guid>(x.Id, x.Name));
                return Success(result);
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        [HttpGet]
        public JsonResult GetListTypeTerminal()
        {
            try
            {
                var result = _db.TypeTerminalEquipments
                    .AsNoTracking()
                    .Where(x => !x.IsDel)
                    .OrderBy(x => x.Name)
                    .Select(x => new ListItem<Guid>(x.Id, x.Name));
                return Success(result);
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        [HttpGet]
        public JsonResult GetListTerminalByType(Guid? typeId,Guid? voltageClassId=null)
        {
            try
            {
                var query = _db.TerminalEquipments
                    .AsNoTracking();
                if (typeId != null)
                {
                    query = query.Where(x => x.TypeTerminalEquipmentId == typeId.Value);
                    // The voltage class narrows the list only when a type is also given.
                    if (voltageClassId != null)
                    {
                        query = query.Where(x => x.VoltageClassId == voltageClassId.Value);
                    }
                 

                    // `ToList` is needed so the wire entries below can be appended to the same
                    // list.
                    var terminals = query.OrderBy(x => x.Name)
                        .Select(x => new ListItem<Guid>(x.Id,
                            x.Name + " (" + x.A + ", А)")).ToList();
                    // For the Bus and Tire types from GuideHelper, every wire is appended after
                    // the terminals, sorted by name. The combined list therefore holds ids from
                    // two tables, and the wire labels carry no A value.
                    if (typeId.Value == GuideHelper.TypeTerminalEquipment.Bus ||
                        typeId.Value == GuideHelper.TypeTerminalEquipment.Tire)
                    {
                        terminals.AddRange(_db.Wires.OrderBy(x=>x.Name)
                            .Select(x => new ListItem<Guid>(x.Id, x.Name)));
                    }

                    return Success(terminals);
                }

                // Reached only without a typeId. The label is the bare name, and the query is
                // handed to `Success` without being materialised.
                var result = query.OrderBy(x => x.Name)
                    .Select(x => new ListItem<Guid>(x.Id, x.Name));
                return Success(result);

            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        [HttpGet]
        public JsonResult GetListAllowableDirectory()
        {
            try
            {
                // Non-deleted normative documents as id and name pairs, sorted by name.
                var result = _db.NormativeDocuments
                    .AsNoTracking()
                    .Where(x => !x.IsDel)
                    .OrderBy(x => x.Name)
                    .Select(x => new ListItem<Guid>(x.Id, x.Name));
                return Success(result);
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }
    }
}
