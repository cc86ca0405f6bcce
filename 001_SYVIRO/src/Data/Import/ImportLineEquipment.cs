/*
 * Imports terminal-equipment rows of one equipment type and attaches each to an existing line at
 * the substation named in the row. Each record is validated, then linked to a terminal device (or,
 * for the Bus and Tire types, a wire). It is matched to a line served by an allowed DC, and then
 * compared with the equipment already stored for that type: changed records are updated, unchanged
 * ones are counted, and new ones are added. All changes go to the database in one SaveChanges
 * after the loop, and the import history entry for updateToken is marked Success, Warning or
 * Error.
 */
using DbCustomLogger.Models;
using GlobalLibrary;
using Microsoft.EntityFrameworkCore;
using Microsoft.SqlServer.Server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYVIRO.Models;
using SYVIRO.Models.BussinessModels;
using SYVIRO.Models.Enums;
using MvlHelper;
using SYVIRO;
using Microsoft.AspNetCore.Http;
using System.Collections;

namespace SYVIRO.Data.Import
{
    internal static partial class Import
    {
        #region Оборудование
        /// <summary>
        /// Загрузка списка оборудования
        /// </summary>
        /// <param name="typeEquipmentId"></param>
        /// <param name="equipments"></param>
        /// <param name="updateToken"></param>
        /// <returns></returns>
        public static async Task<string> EquipmentsAsync(Guid typeEquipmentId,
            IList<SqlDataRecord> equipments,
            Guid updateToken,
            IProgress<TaskProgress> progress = null,
            TaskProgress tProgress = null,
            bool isImportTerminal = true,
            bool isImportVoltage = true,
            Guid[] dcIds = null)
        {
            // The synchronous EF work runs on a thread-pool thread. When progress is non-null,
            // tProgress must also be non-null, because it is dereferenced without a check.
            return await Task.Run(() =>
            {
                try
                {
                    using (var context = new MVLContext())
                    {
                        // Each record ends in exactly one of these four counters, unless an
                        // exception aborts the whole run. The counters feed the progress
                        // percentage and the result strings.
                        var countAdd = 0;
                        var countUpdate = 0;
                        var countError = 0;
                        var countDuplicate = 0;

                        // This is an untracked query that is run again for every record. Lines
                        // come back with their DC links so the dcIds filter below can test them.
                        var watchLine = context.Lines.AsNoTracking().Include(x => x.Dcs);
                        // This list is loaded with tracking, so edits to its items are saved by
                        // the final SaveChanges. Records added during this run are appended to it,
                        // so later rows in the same file see them.
                        var lineEquipments = context.ElementTerminalEquipment.Where(x => x.TypeTerminalEquipmentId == typeEquipmentId).ToList();

                        // The counter starts at 2 and is incremented before use, so the first
                        // record is reported as row 3.
                        var num = 2;
                        foreach (var item in equipments)
                        {
                            #region Replay
                            if (progress != null)
                            {
                                // The percentage is computed before the current record is handled.
                                // With 4 records the reports are 0, 25, 50 and 75, and the 100
                                // report comes after the loop. An empty list never reaches this
                                // division.
                                tProgress.Progress = (countUpdate + countAdd + countError + countDuplicate) * 100 / equipments.Count;
                                if (tProgress.Progress >= 100)
                                {
                                    tProgress.Result = "Импорт завершен. Добавлено записей в справочник: " + countAdd + "; Отредактировано: " + countUpdate 
                                            + "; Не удалось обработать: " + countError + "; Не изменились: " + countDuplicate;
                                }
                                progress.Report(tProgress);
                            }
                            #endregion
                            #region Импорт
                            num++;

                            var equipm = new ElementTerminalEquipment();
                            equipm.Id = Guid.NewGuid();
                            equipm.Group = 1;
                            equipm.Count = 1;
                            equipm.TypeTerminalEquipmentId = typeEquipmentId;
                            equipm.IsWork = true;
                            var codeP = item["PMES"].GetClearText(); // Код ПС (PMES)
                            var nameDis = item["DcNameEquipment"].GetClearText(); // Диспетческое наименование оборудования (DcNameEquipment)
                            var nameType = item["NameEquipment"].GetClearText(); // Наименование оборудования (NameEquipment)
                            var strCurrent = item["A"].GetClearText(); // Доп. Обозначение для КО (A)
                            var strTension = item["U"].GetClearText(); // Класс напряжения (U)
                            var psName = item["StationName"].GetClearText(); // Наименование подстанции (StationName)
                            var lineName = item["LineName"].GetClearText(); // Наименование линии (LineName)
                            var codeWorkplaceEquipment = item["CodeWorkplace"].GetClearText(); // Код технического места оборудования (CodeWorkplace)
                            var voltageLine = item["ULine"].GetClearText(); // Класс напряжения линии (ULine)

                            // If either value is missing or equals "нет данных" in any letter
                            // case, both values are cleared together. ImportEquipment then
                            // receives no current or voltage data for this row.
                            if (strCurrent.IsNull() || strTension.IsNull()
                                || strCurrent.ToUpper() == "НЕТ ДАННЫХ".ToUpper() || strTension.ToUpper() == "НЕТ ДАННЫХ".ToUpper())
                            {
                                strCurrent = string.Empty;
                                strTension = string.Empty;
                            }
                            


                            // A record without a line name or a substation name cannot be matched
                            // to a line, so it is counted as an error and skipped.
                            if(lineName.IsEmpty() || psName.IsEmpty()) // если не указано наименование линии и/или подстанции
                            {
                                Logger.AddLogImportAsync("Ошибка, при импорте КО для ПС в строке " + num + " не указано наименование линии и/или подстанции (ПС)", ETypeImport.ApplyFile, EResultImport.Error, updateToken);
                                tProgress?.MessageLog.AddLog(0, "Не указано наименование линии и/или подстанции (ПС), строка " + num + ";");
                                countError++;
                                continue;

                            }

                            // For every type other than Bus and Tire, the workplace code must be
                            // present and must contain "PS" in any case. For example, "ps-12"
                            // passes and an empty code fails.
                            if (typeEquipmentId != MvlHelper.GuideHelper.TypeTerminalEquipment.Bus && typeEquipmentId != MvlHelper.GuideHelper.TypeTerminalEquipment.Tire) // если это концевое оборудование
                            {
                                if (codeWorkplaceEquipment.IsEmpty() || !codeWorkplaceEquipment.ToUpper().Contains("PS")) // если не указано код техничесского местоположения ИЛИ это не привязано к месту ПС
                                {
                                    Logger.AddLogImportAsync("Ошибка, при импорте КО для ПС " + lineName + "не указан код технического места оборудования " + codeWorkplaceEquipment, ETypeImport.ApplyFile, EResultImport.Error, updateToken);
                                    tProgress?.MessageLog.AddLog(0, "Не указан код технического места оборудования " + codeWorkplaceEquipment +" для оборудования " + nameType + " ПС " + lineName +", строка " + num +";");
                                    countError++;
                                    continue;
                                }
                            }
                            

                            // Every type other than Bus and Tire also needs a dispatch name,
                            // because it becomes the record's Name.
                            if (typeEquipmentId != MvlHelper.GuideHelper.TypeTerminalEquipment.Bus && typeEquipmentId != MvlHelper.GuideHelper.TypeTerminalEquipment.Tire && nameDis.IsEmpty()) // если это не ошиновка
                            {
                                Logger.AddLogImportAsync("Ошибка, при импорте КО для ПС " + lineName + "не указано диспетчерское наименование оборудования", ETypeImport.ApplyFile, EResultImport.Error, updateToken);
                                tProgress?.MessageLog.AddLog(0, "Не указано диспетчерское наименование оборудования для оборудования " + nameType + " ПС " + lineName +", строка " + num + ";");
                                countError++;
                                continue;
                            }

                            equipm.Name = nameDis ?? "";
                            var count = 1;



                            // ImportEquipment looks up or creates the terminal device from the
                            // type name and ratings, and it may change count through ref. The
                            // resulting count is stored on the record below.
                            var terminal = ImportEquipment(nameType, strCurrent, strTension, isImportTerminal, isImportVoltage, ref count, updateToken, context, typeEquipmentId);
                            Wire wire = null;
                            // For the Bus and Tire types, a wire looked up by type name and line
                            // name is used only when no terminal device was found. As a result, at
                            // most one of terminal and wire is set.
                            if (typeEquipmentId == MvlHelper.GuideHelper.TypeTerminalEquipment.Bus || typeEquipmentId == MvlHelper.GuideHelper.TypeTerminalEquipment.Tire) // если тип оборудования - "Ошиновка"
                            {
                                if(terminal.IsNull())
                                {
                                    wire = ImportWire(nameType, lineName, updateToken, ref count);
                                }
                            }





                            // Neither a terminal device nor a wire could be resolved, so the
                            // record has nothing to link to.
                            if (terminal.IsNull() && wire.IsNull())
                            {
                                Logger.AddLogImportAsync("Ошибка, при импорте КО для ПС " + lineName + "не удалось связать с оборудованием " + nameType, ETypeImport.ApplyFile, EResultImport.Error, updateToken);
                                tProgress?.MessageLog.AddLog(0, "Не удалось связать КО " + nameType + " с ПС " + nameType +", строка " + num +";");
                                countError++;
                                continue;
                            }

                            equipm.Count = count;
                            if (terminal.IsNotNull())
                            {
                                equipm.TerminalEquipmentId = terminal.Id;
                            }

                            if (wire.IsNotNull())
                            {
                                equipm.WireId = wire.Id;
                            }

                            
                            // The line's voltage class narrows the match only when it resolves.
                            // Otherwise lines of any voltage class are considered.
                            var lineVoltage = ImportVoltageClass(voltageLine, isImportVoltage, updateToken, context);
                            // The substation may be at either end of the line, and the line name
                            // may match either Name or UniqueLineID. All comparisons ignore case.
                            var linesByName = watchLine.Where(x => (x.NameFrom.ToUpper() == psName.ToUpper() || x.NameTo.ToUpper() == psName.ToUpper())
                                && (x.Name.ToUpper() == lineName.ToUpper() || x.UniqueLineID.ToUpper() == lineName.ToUpper()));
                            if (lineVoltage.IsNotNull())
                            {
                                linesByName = linesByName.Where(x => x.VoltageClassId == lineVoltage.Id);
                            }
                            

                            Line lineInf = null;
                            // The first candidate with at least one DC link in dcIds is taken.
                            // When dcIds is null, any DC link qualifies, but a line with no DC
                            // links is never chosen.
                            foreach (var line in linesByName)
                            {
                                var check = false;
                                foreach (var lineDc in line.Dcs)
                                {
                                    check = dcIds == null || dcIds.Any(x => x == lineDc.DcID);
                                    if (check)
                                    {
                                        break;
                                    }   
                                }

                                if (check)
                                {
                                    lineInf = line;
                                    equipm.LineId = line.Id;
                                    break;
                                }
                            }

                            if (lineInf.IsNull())
                            {
                                Logger.AddLogImportAsync("Ошибка при импорте КО для линии " + lineName + ", не удалось найти линию", ETypeImport.ApplyFile, EResultImport.Error, updateToken);
                                tProgress?.MessageLog.AddLog(0, "Не удалось связать КО " + lineName + " с ПС, строка " + num + ";");
                                countError++;
                                continue;
                            }

                            // If the substation matches NameFrom, the equipment sits at the start
                            // of the line; otherwise it sits at the end. When both ends have the
                            // same name, StartLine wins.
                            equipm.Position = lineInf.NameFrom.ToUpper() == psName.ToUpper() ? EPositionTerminal.StartLine : EPositionTerminal.EndLine;



                            #region Оборудование
                            // The same workplace code already stored on a different line is
                            // rejected. The same code on the same line falls through to the update
                            // check below.
                            if (codeWorkplaceEquipment.IsNotEmpty() && lineEquipments.Any(x => x.CodeWorkplace?.ToUpper() == codeWorkplaceEquipment.ToUpper() && x.LineId != lineInf.Id)) // обнаружен дубликат кода технического места
                            {
                                Logger.AddLogImportAsync("Ошибка, при импорте КО для ПС " + lineName + "обнаружен дубликат кода места технического оборудования " + codeWorkplaceEquipment, ETypeImport.ApplyFile, EResultImport.Error, updateToken);
                                tProgress?.MessageLog.AddLog(0, "Дубликат кода технического места " + codeWorkplaceEquipment + " для ПС " + lineName + ", строка " + num + ";");
                                countError++;
                                continue;
                            }
                            equipm.CodeWorkplace = codeWorkplaceEquipment;
                            // With an empty workplace code, the match ignores codes and takes the
                            // first stored record of this type, position and line. With a code,
                            // the code must also match, ignoring case.
                            var tEquipment = lineEquipments.FirstOrDefault(x => (equipm.CodeWorkplace.IsEmpty() || x.CodeWorkplace?.ToUpper() == equipm.CodeWorkplace.ToUpper())
                            && x.TypeTerminalEquipmentId == typeEquipmentId && x.Position == equipm.Position && x.LineId == lineInf.Id);

                            
                            

                            // The four linked fields are copied onto the tracked entity, so
                            // SaveChanges writes them. Remove followed by Add only moves the
                            // entity to the end of the list.
                            if (tEquipment.IsNotNull())
                            {
                                // Сравнить с имеющимся в списке оборудованием, если есть различие - обновить информацию
                                if (tEquipment.IsChange(equipm, true))
                                {
                                    equipm.Id = tEquipment.Id;

                                    lineEquipments.Remove(tEquipment);
                                    tEquipment.TerminalEquipmentId = equipm.TerminalEquipmentId;
                                    tEquipment.WireId = equipm.WireId;
                                    tEquipment.LineId = equipm.LineId;
                                    tEquipment.Count = equipm.Count;
                                    lineEquipments.Add(tEquipment);
                                    countUpdate++;
                                    Logger.AddLogImportAsync("Концевое оборудование линии успешно обновлено " + equipm.CodeWorkplace, ETypeImport.ApplyFile, EResultImport.Success, updateToken);

                                }
                                else // нет различий, не добавлять
                                {
                                    // An identical stored record is counted as unchanged, and the
                                    // row is skipped.
                                    countDuplicate++;
                                    continue;
                                }
                            }

                            // A new record is added both to the list, so later rows can match it,
                            // and to the context for saving.
                            if (tEquipment.IsNull())
                            {
                                lineEquipments.Add(equipm);
                                equipm.Id = Guid.NewGuid();
                                context.ElementTerminalEquipment.Add(equipm);
                                Logger.AddLogImportAsync("Концевое оборудование линии успешно добавлено " + equipm.CodeWorkplace, ETypeImport.ApplyFile, EResultImport.Success, updateToken);
                                countAdd++;
                            }
                            #endregion
                            #endregion
                        }
                        #region Replay
                        // This final report always sets 100 and the full counter summary, whether
                        // or not the in-loop reports reached 100.
                        if (progress != null)
                        {
                            tProgress.Progress = 100;
                            tProgress.Result = "Импорт завершен. "
                                + "Добавлено записей в справочник: " + countAdd
                                + "; Отредактировано: " + countUpdate
                                + "; Не удалось обработать: " + countError
                                + "; Не изменились: " + countDuplicate;
                            progress.Report(tProgress);
                        }
                        #endregion

                        // The history entry created for this import is marked Warning if any row
                        // failed, otherwise Success. It is saved together with the imported data.
                        var result = context.HistoryImports.FirstOrDefault(x => x.UpdateToken == updateToken);
                        if (result.IsNotNull())
                        {
                            result.Result = countError > 0 ? EResultImport.Warning : EResultImport.Success;
                        }

                        // This is the only save in the success path. An exception before this
                        // point leaves none of the run's adds or updates stored.
                        context.SaveChanges();
                        return "Импорт концевого оборудования завершен. "
                            + "Добавлено записей в справочник: " + countAdd
                            + "; Отредактировано: " + countUpdate
                            + "; Не удалось обработать: " + countError
                            + "; Не изменились: " + countDuplicate;
                    }
                }
                catch (Exception ex)
                {
                    #region Replay
                    // Any exception aborts the whole import. The error message is reported through
                    // progress and the log, and it is also returned as the method's result string.
                    if (progress != null)
                    {
                        tProgress.IsError = true;
                        tProgress.Result = "При импорте произошла ошибка: " + ex.Message;
                        tProgress.MessageLog.AddLog(0, ex.Message);
                        progress.Report(tProgress);
                    }
                    #endregion
                    Logger.AddLogImportAsync("При импорте произошла ошибка: " + ex.Message, ETypeImport.ApplyFile, EResultImport.Error, updateToken);
                    // The main context has already been disposed by its using block, so a new
                    // context is opened just to mark the history entry as Error.
                    using (var context = new MVLContext())
                    {
                        var result = context.HistoryImports.FirstOrDefault(x => x.UpdateToken == updateToken);
                        if (result.IsNotNull())
                        {
                            result.Result = EResultImport.Error;
                        }
                        context.SaveChanges();
                    }
                    return ex.Message ?? "";
                }
            });
        }
        #endregion
    }
}
