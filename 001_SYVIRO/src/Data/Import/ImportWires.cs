/*
 * Imports wire records into the Wires table from either raw text lines parsed into positional
 * columns or SqlDataRecord rows read by column name. Both overloads run on a thread-pool task with
 * their own MVLContext. For each row they resolve the wire type through ImportTypeWire, then
 * update a matching stored wire or add a new one, counting adds, updates, unchanged rows and
 * failures. Progress flows to the caller through the shared TaskProgress and the optional
 * IProgress callback, and the HistoryImports row found by updateToken receives the overall result.
 * On an unhandled exception each overload reports the message, marks that history row as Error
 * through a fresh context, and returns the message instead of the summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GlobalLibrary;
using Microsoft.SqlServer.Server;
using SYVIRO.Models;
using SYVIRO.Models.BussinessModels;
using SYVIRO.Models.Enums;
using DbCustomLogger.Models;
using Microsoft.EntityFrameworkCore;

namespace SYVIRO.Data.Import
{
    static partial class Import
    {
        /// <summary>
        /// Text-line overload: lines[2] is the header and data starts at lines[3], so the first two
        /// lines are never parsed. It returns a summary string of the four counters rather than
        /// throwing.
        /// </summary>
        internal static async Task<string> AddWires(string[] lines, Guid updateToken, TaskProgress tProgress, IProgress<TaskProgress> progress = null)
        {
            // The synchronous EF work runs on the thread pool so the caller can await it. Progress
            // reports come from that worker thread.
            return await Task.Run(() =>
            {
                try
                {
                    // One row can raise iUpdateWires or iNotChangeWires more than once when it
                    // matches several stored wires, so the counter sum can exceed the row count.
                    var iUpdateWires = 0;
                    var iAddWires = 0;
                    var iErrorWires = 0;
                    var iNotChangeWires = 0;
                    using (var db = new MVLContext())
                    {
                        // ToDataRecord pairs the header line with each data line. The code below
                        // reads each record by column index, not by header name.
                        var wires = ToDataRecord(lines[2], lines.Skip(3).ToArray());
                        var allRows = wires.Count();
                        var newWireName = "";
                        var name = "";

                        foreach (var wire in wires)
                        {
                            // The first column holds the wire type name and is the only text value
                            // read from the row.
                            name = wire[0].GetClearText();
                            try
                            {
                                // Columns are positional: 1–2 rated aluminium/steel areas, 3–4
                                // actual areas, 5 diameter, 7–11 resistivity, masses, braking
                                // force and emergency temperature. Column 6 is skipped. This
                                // overload sets the permissible temperature to a fixed 70 and does
                                // not read it from the file.
                                var newWire = new Wire
                                {
                                    SquareAluminiumRated = wire[1].ToFloat(),
                                    SquareSteelRated = wire[2].ToFloat(),
                                    SquareAluminium = wire[3].ToFloat(),
                                    SquareSteel = wire[4].ToFloat(),
                                    Diameter = wire[5].ToFloat(),
                                    Resistivity20 = wire[7].ToFloat(),
                                    SpecificMassAluminium = wire[8].ToFloat(),
                                    SpecificMassSteel = wire[9].ToFloat(),
                                    BrakingForce = wire[10].ToFloat(),
                                    EmergencyHeatingTemperature = wire[11].ToFloat(90),
                                    PermissibleHeatingTemperature = 70
                                };
                                // This provisional name is built before type lookup, so it can
                                // appear in the failure messages below. It is replaced by the
                                // stored or generated name once the row is matched.
                                newWireName = name + " " + newWire.SquareAluminiumRated + "/" + newWire.SquareSteelRated;
                                
                                // ImportTypeWire gets the same context, so any type it creates or
                                // looks up shares this unit of work and is saved with the wires.
                                var typeWire = ImportTypeWire(name.GetClearText(), updateToken, db);

                                // Without a type the row cannot satisfy the match below or get a
                                // TypeWireId, so it is logged, counted as an error and skipped.
                                if (typeWire == null)
                                {
                                    Logger.AddLogImportAsync("Не удалось импортировать " + newWireName + " не найден тип провода " + name, ETypeImport.Import, EResultImport.Error, updateToken);
                                    tProgress.MessageLog.AddLog(0, "Для провода " + newWireName + " не удалось определить тип провода " + name + ";", ETypeMessageUser.Error);

                                    iErrorWires++;
                                    continue;
                                }
                                else
                                {
                                    newWire.TypeWireId = typeWire.Id;
                                }

                                // A zero diameter, whether from an empty or zero cell, is replaced
                                // by a value computed from the actual aluminium and steel areas
                                // before matching. Matching depends on diameter, so the computed
                                // value must exist first.
                                if (newWire.Diameter == 0) newWire.Diameter = CalcDiametrWire(newWire.SquareAluminium, newWire.SquareSteel);

                                // A stored wire matches when it has the same type and diameter and
                                // its stored areas equal either the row's rated pair or its actual
                                // pair. For example, a row rated 120/19 with actual 118/18.8
                                // matches a stored wire of that type and diameter holding 120/19
                                // or 118/18.8.
                                var oldWires = db.Wires
                                    .Where(x => x.TypeWireId == typeWire.Id
                                    && ((x.SquareAluminium == newWire.SquareAluminiumRated && x.SquareSteel == newWire.SquareSteelRated)
                                    || (x.SquareAluminium == newWire.SquareAluminium && x.SquareSteel == newWire.SquareSteel))
                                    && x.Diameter == newWire.Diameter);
                                // The query is not materialized, so Count and the foreach below
                                // each run it against the database.
                                if (oldWires.Count() > 0)
                                {
                                    foreach (var oldWire in oldWires)
                                    {
                                        // Unchanged matches count toward iNotChangeWires, and
                                        // every remaining match is overwritten. Several matching
                                        // stored wires therefore all receive the same row's
                                        // values.
                                        if (!oldWire.IsChange(newWire, true))
                                        {
                                            iNotChangeWires++;
                                            continue;
                                        }

                                        // The new wire's Id is set to the stored Id before Update,
                                        // so the copied data keeps the existing key. For each
                                        // extra match the Id is reassigned.
                                        newWire.Id = oldWire.Id;
                                        oldWire.Update(newWire, true);
                                        
                                        // After an update the summary and error messages use the
                                        // stored wire's name, not the provisional one.
                                        newWireName = oldWire.Name;
                                        iUpdateWires++;

                                    }
                                }
                                else
                                {
                                    // Only new wires get a generated name from GetWireName.
                                    // Updated wires keep their stored name.
                                    newWire.Id = Guid.NewGuid();
                                    newWire.Name = GetWireName(newWire, typeWire);
                                    newWireName = newWire.Name;

                                    db.Wires.Add(newWire);

                                    Logger.AddLogImportAsync("Успешно импортировано " + newWire.Name, ETypeImport.Import, EResultImport.OK, updateToken);

                                    iAddWires++;
                                }
                            }
                            catch (Exception e)
                            {
                                // A failure inside one row is counted and logged here, and the
                                // loop goes on with the next row. Earlier tracked changes stay
                                // pending for the SaveChanges after the loop.
                                Logger.AddLogImportAsync("Не удалось импортировать " + newWireName, ETypeImport.Import, EResultImport.Error, updateToken);
                                tProgress.MessageLog.AddLog(0, "Для провода " + newWireName + " произошла непредвиденная ошибка " + e.Message + ";", ETypeMessageUser.Error);
                                iErrorWires++;
                            }

                            if (progress != null)
                            {
                                // Integer percentage of counted outcomes over parsed rows. With 3
                                // rows, one done gives 33. Because one row can count several
                                // matches, this can pass 100, for example 5 outcomes over 4 rows
                                // gives 125.
                                var p = (iUpdateWires + iAddWires + iErrorWires + iNotChangeWires) * 100 / allRows;
                                tProgress.Progress = p;
                                // The value is clamped to 100, and the final summary is attached
                                // the first time it is reached.
                                if (tProgress.Progress >= 100)
                                {
                                    tProgress.Progress = 100;
                                    tProgress.Result = "Импорт завершен. Добавлено записей в справочник: " + iAddWires +
                                        "; Отредактировано: " + iUpdateWires + "; Не удалось обработать: " + iErrorWires +
                                        "; Не изменились: " + iNotChangeWires;
                                }
                                progress.Report(tProgress);

                            }
                        }

                        // This covers the case where the loop finished without reaching 100, such
                        // as when there were no data rows and the percentage was never computed. A
                        // division by a zero row count only happens inside the loop, so it cannot
                        // occur here.
                        if (tProgress.Progress != 100 && progress != null)
                        {
                            tProgress.Progress = 100;
                            tProgress.Result = "Импорт завершен. Добавлено записей в справочник: " + iAddWires +
                                "; Отредактировано: " + iUpdateWires + "; Не удалось обработать: " + iErrorWires +
                                "; Не изменились: " + iNotChangeWires;
                            progress.Report(tProgress);
                        }

                        // All added and updated wires are written in this single save. If it
                        // throws, the outer catch still records the history result because it uses
                        // a new context.
                        db.SaveChanges();

                        // The history row is matched by updateToken. If none exists, the result is
                        // not recorded anywhere and the second save has nothing from here to
                        // write.
                        var history = db.HistoryImports.FirstOrDefault(x => x.UpdateToken == updateToken);

                        if (history != null)
                        {
                            // Any row error makes the overall result a Warning, not a failure.
                            // Only an exception escaping to the outer catch gives Error.
                            history.Result = iErrorWires > 0 ? EResultImport.Warning : EResultImport.OK;
                        }

                        db.SaveChanges();

                        return "Импорт завершен. Добавлено записей в справочник: " + iAddWires + "; Отредактировано: " + iUpdateWires + "; Не удалось обработать: " + iErrorWires + "; Не изменились: " + iNotChangeWires;
                    }
                }
                catch (Exception e)
                {

                    // The progress callback is optional. When it is absent, the failure is still
                    // logged and returned.
                    if(progress != null)
                    {
                        tProgress.IsError = true;
                        tProgress.Result = "При импорте произошла ошибка: " + e.Message;
                        tProgress.MessageLog.AddLog(0, e.Message, ETypeMessageUser.Error);
                        progress.Report(tProgress);
                    }

                    Logger.AddLogImportAsync("При импорте произошла ошибка: " + e.Message, ETypeImport.Import, EResultImport.Error, updateToken);
                    // A fresh context is used because the original one was disposed when the
                    // exception left its using block. Its pending wire changes are never saved,
                    // and only the Error status is written.
                    using (var db = new MVLContext())
                    {
                        var history = db.HistoryImports.FirstOrDefault(x => x.UpdateToken == updateToken);

                        if (history != null)
                        {
                            history.Result = EResultImport.Error;
                        }

                        db.SaveChanges();
                    }

                    // The exception message is returned in place of the summary, so callers get a
                    // string in both outcomes.
                    return e.Message ?? "";

                }

            });
        }

        /// <summary>
        /// Record overload: columns are read by name. It has no per-row catch, so any exception
        /// aborts the whole batch, and the single SaveChanges at the end never runs.
        /// </summary>
        internal static async Task<string> AddWires(IList<SqlDataRecord> wires, Guid updateToken, TaskProgress tProgress, IProgress<TaskProgress> progress = null)
        {
            return await Task.Run(() =>
            {
                try
                {
                    using (var db = new MVLContext())
                    {
                        var iAdd = 0;
                        var iUpd = 0;
                        var iErr = 0;
                        var iNotChange = 0;
                        // This is a deferred query that includes TypeWire. Each FirstOrDefault
                        // below runs a new database query, so only wires already saved are
                        // searched.
                        var oldWires = db.Wires.Include(x => x.TypeWire);
                        var row = 0;
                        foreach (var wire in wires)
                        {
                            // The row number is incremented before any skip, so the 1-based row
                            // numbers in messages match input positions even after skipped rows.
                            row++;
                            var newWire = new Wire();

                            newWire.SpecificMassAluminium = wire["MassAl"].ToFloat();
                            newWire.SpecificMassSteel = wire["MassSteel"].ToFloat();
                            newWire.BrakingForce = wire["BrakingForce"].ToFloat();
                            newWire.SquareAluminium = wire["SquareAl"].ToFloat();
                            newWire.SquareAluminiumRated = wire["SquareAlRated"].ToFloat();
                            newWire.SquareSteel = wire["SquareSteel"].ToFloat();
                            newWire.SquareSteelRated = wire["SquareSteelRated"].ToFloat();
                            // A blank Diametr cell triggers the computed diameter from actual
                            // areas. The informational message further down reports the computed
                            // value.
                            newWire.Diameter = wire["Diametr"].GetClearText().IsEmpty() ? CalcDiametrWire(newWire.SquareAluminium, newWire.SquareSteel) : wire["Diametr"].ToFloat();
                            newWire.Resistivity20 = wire["Resistivity"].ToFloat();
                            // 70 and 90 are passed as fallback arguments for blank temperature
                            // cells. The warnings below name the fields
                            // `_permissibleHeatingTemperature` and `_emergencyHeatingTemperature`
                            // as the default values.
                            newWire.PermissibleHeatingTemperature = wire["Ddtn"].ToFloat(70);
                            newWire.EmergencyHeatingTemperature = wire["Adtn"].ToFloat(90);
                            var typeWireName = wire["Type"].GetClearText();
                            // Rows without a type are skipped silently: no counter changes and no
                            // message, so they are missing from the summary counts.
                            if (typeWireName.IsEmpty())
                            {
                                continue;
                            }

                            // This is the display name for messages. Without a Name cell it is the
                            // type plus rounded rated areas, for example 120.4 and 19.2 give "type
                            // 120/19". The stored name is produced separately below.
                            var newWireName = wire["Name"].GetClearText().IsEmpty() ? typeWireName + " " +
                                Math.Round(newWire.SquareAluminiumRated).ToString() + "/" + Math.Round(newWire.SquareSteelRated).ToString() :
                                wire["Name"].GetClearText();

                            // The type is looked up or created inside this context, so it is saved
                            // together with the wires at the end.
                            var typeWire = ImportTypeWire(typeWireName.GetClearText(), updateToken, db);

                            if (typeWire == null)
                            {
                                Logger.AddLogImportAsync("Ошибка при импорте " + newWireName + ", не удалось связать с типом провода " + typeWireName, ETypeImport.Import, EResultImport.Error, updateToken);
                                tProgress.MessageLog.AddLog(0, "Не удалось связать провод " + newWireName + " с типом провода " + typeWireName +
                                    ", строка " + row.ToString() + ";", ETypeMessageUser.Error);
                                iErr++;
                                continue;
                            }
                            newWire.TypeWireId = typeWire.Id;

                            // The stored name uses GetWireName when the Name cell is blank, so it
                            // can differ from the message name built above.
                            newWire.Name = wire["Name"].GetClearText().IsEmpty() ?
                                GetWireName(newWire, typeWire) : wire["Name"].GetClearText();

                            // Matching first compares names case-insensitively by upper-casing
                            // both sides.
                            var oldWire = oldWires
                                .FirstOrDefault(x => x.Name.ToUpper() == newWire.Name.ToUpper());
                            if (oldWire.IsNull())
                            {
                                // The fallback match requires the same type, rated areas and
                                // diameter. Unlike the text overload, it ignores actual areas, and
                                // only the first hit is used.
                                oldWire = oldWires
                               .FirstOrDefault(x =>
                                x.TypeWireId == newWire.TypeWireId
                                && x.SquareAluminiumRated == newWire.SquareAluminiumRated
                                && x.SquareSteelRated == newWire.SquareSteelRated
                                && x.Diameter == newWire.Diameter);
                            }

                            // At most one stored wire is updated per row here, so iUpd grows by
                            // one per matched row.
                            if (oldWire.IsNotNull())
                            {
                                // The last argument is false here and true in the text overload.
                                // Its effect is decided inside IsChange and Update.
                                if (oldWire.IsChange(newWire, false))
                                {
                                    newWire.Id = oldWire.Id;
                                    oldWire.Update(newWire, false);

                                    iUpd++;
                                    Logger.AddLogImportAsync("Провод успешно обновлен " + newWireName, ETypeImport.Import, EResultImport.OK, updateToken);
                                }
                                else
                                {
                                    iNotChange++;
                                    // Unchanged rows skip the remaining blank-cell warnings, so
                                    // only added or updated rows produce them.
                                    continue;
                                }
                            }

                            // After an update oldWire is still set, so this block only runs when
                            // neither lookup found a wire.
                            if (oldWire.IsNull())
                            {
                                newWire.Id = Guid.NewGuid();
                                db.Wires.Add(newWire);

                                Logger.AddLogImportAsync("Провод успешно добавлен " + newWireName, ETypeImport.Import, EResultImport.OK, updateToken);
                                iAdd++;
                            }

                            // The following checks only add messages, and the wire values are
                            // already set above. Each message carries the row number so the source
                            // line can be located.
                            if (wire["Ddtn"].GetClearText().IsEmpty())
                            {
                                tProgress.MessageLog.AddLog(0, "Для провода " + newWireName +
                                    " не указана длительно допустимая температура, установлена температура по умолчанию " +
                                    _permissibleHeatingTemperature.ToString() + ", строка " + row.ToString() + ";", ETypeMessageUser.Warning);
                            }

                            if (wire["Adtn"].GetClearText().IsEmpty())
                            {
                                tProgress.MessageLog.AddLog(0, "Для провода " + newWireName +
                                    " не указана аварийно допустимая температура, установлена температура по умолчанию " +
                                    _emergencyHeatingTemperature.ToString() + ", строка " + row.ToString() + ";", ETypeMessageUser.Warning);
                            }

                            // For column B, the only thing checked in this method is whether the
                            // cell is blank, and a warning with the default coefficient is added
                            // when it is.
                            if (wire["B"].GetClearText().IsEmpty())
                            {
                                tProgress.MessageLog.AddLog(0, "Для провода " + newWireName +
                                  " не указан температурный коэффициент сопротивления, установлен коэффициент по умолчанию " +
                                  _coeffTempResistance.ToString() + ", строка " + row.ToString() + ";", ETypeMessageUser.Warning);
                            }

                            if (wire["Diametr"].GetClearText().IsEmpty())
                            {
                                tProgress.MessageLog.AddLog(0, "Для провода " + newWireName +
                                  " не указан диаметр провода, диаметр будет рассчитан по формуле автоматически: " +
                                  newWire.Diameter.ToString() + ", строка " + row.ToString() + ";", ETypeMessageUser.Message);
                            }

                            if (wire["Name"].GetClearText().IsEmpty())
                            {
                                tProgress.MessageLog.AddLog(0, "Для провода в строке " + row.ToString() +
                                     " не задано наименование, наименование было сформировано автоматически: " + newWire.Name + ";", ETypeMessageUser.Message);
                            }

                        }

                        // Progress is not reported per row in this overload, so this single report
                        // moves the caller straight to 100 with the summary.
                        if (tProgress.Progress != 100 && progress != null)
                        {
                            tProgress.Progress = 100;
                            tProgress.Result = "Импорт завершен. Добавлено записей в справочник: " + iAdd +
                                    "; Отредактировано: " + iUpd + "; Не удалось обработать: " + iErr +
                                    "; Не изменились: " + iNotChange;
                            progress.Report(tProgress);
                        }

                        // Any error row turns the history result into Warning, the same rule as
                        // the text overload.
                        var history = db.HistoryImports.FirstOrDefault(x => x.UpdateToken == updateToken);

                        if (history != null)
                        {
                            history.Result = iErr > 0 ? EResultImport.Warning : EResultImport.OK;
                        }

                        // Wires and the history status are saved together, so a failure here
                        // leaves both unsaved. The catch then writes Error through a new context.
                        db.SaveChanges();

                        return "Импорт проводов завершен. Добавлено записей в справочник: " + iAdd +
                            "; Отредактировано: " + iUpd + "; Не удалось обработать: " + iErr + "; Не изменились: " + iNotChange;
                    }
                }
                catch (Exception e)
                {

                    if (progress != null)
                    {
                        tProgress.IsError = true;
                        tProgress.Result = "При импорте произошла ошибка: " + e.Message;
                        tProgress.MessageLog.AddLog(0, e.Message, ETypeMessageUser.Error);
                        progress.Report(tProgress);
                    }

                    Logger.AddLogImportAsync("При импорте произошла ошибка: " + e.Message, ETypeImport.Import, EResultImport.Error, updateToken);
                    // The original context is already disposed here, so only this new context's
                    // Error status is written, and none of the batch's wires are saved.
                    using (var db = new MVLContext())
                    {
                        var history = db.HistoryImports.FirstOrDefault(x => x.UpdateToken == updateToken);

                        if (history != null)
                        {
                            history.Result = EResultImport.Error;
                        }

                        db.SaveChanges();
                    }

                    return e.Message ?? "";

                }

            });
        }

    }
}
