/*
 * Runs the two terminal-equipment imports on RunImport. Each import passes RunImport a per-row
 * function. That function looks up or stages entities in one shared MVLContext and returns a
 * status string: null for added, "~" for changed, "" for unchanged, or error text. RunImport runs
 * the loop on a thread-pool task, counts the statuses, logs the errors, reports progress after
 * each row, and calls SaveChanges once at the end. If any step throws, the catch block records the
 * error and SaveChanges is never reached, so no staged row change is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DbCustomLogger.Models;
using GlobalLibrary;
using Microsoft.EntityFrameworkCore;
using Microsoft.SqlServer.Server;
using SYVIRO.Models;
using SYVIRO.Models.BussinessModels;
using SYVIRO.Models.Enums;

namespace SYVIRO.Data.Import
{
    static partial class Import
    {
        /// <summary>
        /// Импорт справочника концевого оборудования выбранного типа
        /// </summary>
        internal static Task<string> ImportEquipmentFromExcel(IList<SqlDataRecord> equipments, Guid typeEquipmentId, bool isImportVoltage, Guid updateToken,
            TaskProgress tProgress, IProgress<TaskProgress> progress)
        {
            return RunImport(equipments, updateToken, tProgress, progress, ETypeImport.Equipment, (item, row, db) =>
            {
                var name = item["Name"].GetClearText();
                // count is passed by reference only because ImportEquipment strips a leading "2x"
                // prefix into it; its value is not used here.
                var count = 1;
                // isImportTerminal is false, so this only looks equipment up and never creates it.
                // The empty current string disables the A filter, and the search is limited to
                // typeEquipmentId.
                var old = ImportEquipment(name, "", item["U"].GetClearText(), false, false, ref count, updateToken, db, typeEquipmentId);
                // The voltage lookup runs before the name check below, so with isImportVoltage a
                // new voltage class is staged in the context even for a row that is then rejected.
                var voltage = ImportVoltageClass(item["U"].GetClearText(), isImportVoltage, updateToken, db);
                if (name.IsEmpty() || voltage == null)
                {
                    return "Для оборудования " + name + " в строке " + row + " не указано наименование или не найден класс напряжения " + item["U"].GetClearText() + ";";
                }
                // The new object reuses the existing Id so it can be compared with old and copied
                // onto it; a brand-new record gets a fresh Guid.
                var equipment = new TerminalEquipment { Id = old?.Id ?? Guid.NewGuid(), Name = name, A = item["A"].ToInt(), VoltageClassId = voltage.Id, TypeTerminalEquipmentId = typeEquipmentId };
                if (old == null)
                {
                    db.TerminalEquipments.Add(equipment);
                    return null;
                }
                // An unchanged row returns "" and counts as not changed; otherwise the values are
                // applied to the tracked entity and the row counts as edited.
                if (!old.IsChange(equipment)) return "";
                old.Update(equipment, true);
                return "~";
            });
        }

        /// <summary>
        /// Импорт токов ДДТН/АДТН концевого оборудования по температурам
        /// </summary>
        internal static Task<string> ImportEquipmentDtnFromExcel(IList<SqlDataRecord> currents, Guid updateToken, TaskProgress tProgress, IProgress<TaskProgress> progress)
        {
            return RunImport(currents, updateToken, tProgress, progress, ETypeImport.TerminalEquipmentDtn, (item, row, db) =>
            {
                var name = item["Name"].GetClearText();
                // CurrentLoads is loaded eagerly so that existing values can be matched below
                // without further queries. The name match ignores case, and with duplicate names
                // the first row found is used.
                var equipment = db.TerminalEquipments.Include(x => x.CurrentLoads).FirstOrDefault(x => x.Name.ToUpper() == name.ToUpper());
                var typeText = item["Type"].GetClearText().ToUpper();
                if (equipment == null || (typeText != "ДДТН" && typeText != "АДТН"))
                {
                    return "Для строки " + row + " не найдено оборудование " + name + " или тип тока не ДДТН/АДТН: " + typeText + ";";
                }
                var type = typeText == "ДДТН" ? ETypeTerminalCurrent.Ddtn : ETypeTerminalCurrent.Adtn;
                // An empty or unmatched Time cell gives default(ETimeTerminal), which is then
                // mapped to NoTimelimit.
                var time = FromDescription<ETimeTerminal>(item["Time"]);
                if (time == default) time = ETimeTerminal.NoTimelimit;
                // result starts as "" (unchanged). Any new value sets it to null, and "~" only
                // ever replaces "". So a row with one new and one changed value is counted as
                // added.
                var result = "";
                foreach (var temperature in Enum.GetValues(typeof(ETemperatureTerminal)).Cast<ETemperatureTerminal>().Distinct())
                {
                    // The temperature columns are named by the enum's numeric value, matching the
                    // header list built in GetExcelEquipmentDtnFileData.
                    var value = item[((int)temperature).ToString()];
                    if (value.IsEmpty()) continue;
                    // A load is identified by the triple of current type, time limit and
                    // temperature.
                    var current = equipment.CurrentLoads.FirstOrDefault(x => x.Type == type && x.Time == time && x.Temperature == temperature);
                    if (current == null)
                    {
                        equipment.CurrentLoads.Add(new CurrentLoad { Id = Guid.NewGuid(), TerminalEquipmentId = equipment.Id, Type = type, Time = time, Temperature = temperature, Current = value.ToFloat() });
                        result = null;
                    }
                    else if (current.Current != value.ToFloat())
                    {
                        current.Current = value.ToFloat();
                        result = result == "" ? "~" : result;
                    }
                }
                return result;
            });
        }

        /// <summary>
        /// Построчный импорт: строка возвращает null - добавлена, "~" - изменена, "" - не изменилась, иначе текст ошибки
        /// </summary>
        private static Task<string> RunImport(IList<SqlDataRecord> rows, Guid updateToken, TaskProgress tProgress, IProgress<TaskProgress> progress,
            ETypeImport type, Func<SqlDataRecord, int, MVLContext, string> import)
        {
            return Task.Run(() =>
            {
                // row is incremented before each item, so the first data record is reported as row
                // 2, the sheet row under the header, provided no blank rows were skipped.
                int add = 0, edit = 0, error = 0, notChange = 0, row = 1;
                try
                {
                    // One context serves every row, so entities staged by earlier rows are visible
                    // to the Local lookups made for later rows.
                    using (var db = new MVLContext())
                    {
                        foreach (var item in rows)
                        {
                            row++;
                            var result = import(item, row, db);
                            if (result == null) add++;
                            else if (result == "~") edit++;
                            else if (result == "") notChange++;
                            else
                            {
                                error++;
                                // The log call is not awaited; the loop goes on at once.
                                Logger.AddLogImportAsync(result, type, EResultImport.Error, updateToken);
                                tProgress.MessageLog.AddLog(0, result, ETypeMessageUser.Error);
                            }
                            // Progress stays at 99 or below until the save finishes. For example,
                            // with 50 rows, after the 25th row (row = 26) it is 25 * 100 / 50 =
                            // 50. An empty list never enters the loop, so there is no division by
                            // zero.
                            tProgress.Progress = Math.Min(99, (row - 1) * 100 / rows.Count);
                            progress?.Report(tProgress);
                        }
                        // The history entry is matched by the update token; it is marked Warning
                        // if any row failed, otherwise Success. No history entry means nothing is
                        // marked.
                        var history = db.HistoryImports.FirstOrDefault(x => x.UpdateToken == updateToken);
                        if (history != null)
                        {
                            history.Result = error > 0 ? EResultImport.Warning : EResultImport.Success;
                        }
                        // All additions and edits from every row are written in this single call.
                        db.SaveChanges();
                    }
                    tProgress.Result = "Импорт завершен. Добавлено записей в справочник: " + add + "; Отредактировано: " + edit +
                        "; Не удалось обработать: " + error + "; Не изменились: " + notChange;
                    tProgress.Progress = 100;
                }
                catch (Exception e)
                {
                    tProgress.IsError = true;
                    tProgress.Result = "При импорте произошла ошибка: " + e.Message;
                    tProgress.MessageLog.AddLog(0, e.Message, ETypeMessageUser.Error);
                    Logger.AddLogImportAsync("При импорте произошла ошибка: " + e.Message, type, EResultImport.Error, updateToken);
                }
                // The final state is reported on both the success and the error path.
                progress?.Report(tProgress);
                return tProgress.Result;
            });
        }
    }
}
