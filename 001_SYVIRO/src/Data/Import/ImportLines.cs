/*
 * Imports power lines from tabular records into the database inside one background task and
 * returns a summary text. Each record goes through a chain of checks: name, ignore list, lookup of
 * an existing line, divisions (MES), supply divisions (PMES), voltage class and the unique line
 * number. Any failed check logs the reason and moves on to the next record. All rows share one
 * context, so new and changed lines stay in memory until a single SaveChanges at the end. That
 * save also sets the result on the import history entry found by updateToken. Progress goes
 * through the optional IProgress while the rows are processed, and a final report is always at
 * 100.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Microsoft.SqlServer.Server;

using SYVIRO.Models;

using GlobalLibrary;

using DbCustomLogger.Models;
using MVL.Helpers;
using Microsoft.EntityFrameworkCore;
using SYVIRO.Models.Enums;
using SYVIRO.Models.BussinessModels;


namespace SYVIRO.Data.Import
{
    static partial class Import
    {

        #region USD 2016

        #region Line

        /// <summary>
        /// Импортировать линии
        /// </summary>
        /// <param name="lines">Данные для импорта</param>
        /// <param name="progress">IProgress</param>
        /// <param name="tProgress">Данные о процессе импорта</param>
        /// <param name="isAddDc">Разрешено ли добавлять недостающие подразделения</param>
        /// <param name="updateToken">Токен обновления</param>
        /// <returns></returns>
        internal static async Task<string> LinesImport(IList<SqlDataRecord> lines, IProgress<TaskProgress> progress, TaskProgress tProgress, bool isAddDc, Guid updateToken, Guid[] dcIds, bool isAddVoltageClass = true)
        {
            // The whole import runs on a thread-pool task, so the caller awaits it. The returned
            // string is the counters summary on success, or the exception message when the outer
            // catch runs.
            return await Task.Run(() =>
            {
                // Failures within one row are caught inside the loop. This outer catch only sees
                // failures outside it, such as the initial queries or the final SaveChanges, and
                // in that case nothing from the run is committed.
                try
                {
                    // A single context holds every row's changes until SaveChanges, so rows added
                    // earlier in the run can be found later through db.Lines.Local.
                    using (var db = new MVLContext())
                    {
                        // The progress percentage assumes each row lands in one of these four
                        // counters. The isError guards below keep several failures in one row from
                        // adding more than one error.
                        int countAdd = 0;
                        int countUpdate = 0;
                        int countError = 0;
                        int countNotUpdate = 0;

                        // Used only as the divisor of the progress percentage. The division
                        // happens inside the loop, so an empty input never divides by zero.
                        int count = lines.Count();

                        // Loaded once, before the loop. Voltage classes created during this run
                        // exist only in the context's Local set, which is why that set is searched
                        // as a fallback below.
                        var voltageClasses = db.VoltageClasses.ToList();
                        // The line count at the start of the run serves two purposes. It is the
                        // offset for the sort numbers of new lines, and when it is zero the
                        // database lookup for existing lines is skipped.
                        var maxLines = db.Lines.Count();

                        foreach (var line in lines)
                        {

                            // Created before the try block so the catch can still put the row's
                            // name into its messages.
                            var modelLine = new Line();
                            try
                            {

                                // A row without a name is rejected before anything else is read.
                                // The message quotes the row's Number column.
                                if (line["Name"].GetClearText().IsEmpty())
                                {
                                    countError++;
                                    tProgress.MessageLog.AddLog(0, "В строке номер " + line["Number"].ToInt() + " отсутствует наименование линии;", ETypeMessageUser.Error);
                                    continue;
                                }

                                IList<Dc> dcs = new List<Dc>();//подразделения МЭС, у линии может быть несколько

                                bool isAdd = false;
                                bool isError = false;

                                modelLine = new Line()
                                {
                                    UniqueLineID = line["Id"].GetClearText(),//номерФИАС линии
                                    Name = line["Name"].GetClearText(),//Наименование линии
                                    SortNumber = line["Number"].ToInt(),
                                };

                                // Names on the ignore list are counted as errors, but the log
                                // shows them only as a warning.
                                if (ImportIgnoreSettingHelper.IsExist(ETypeIgnore.Line, modelLine.Name, db))
                                {
                                    countError++;
                                    tProgress.MessageLog.AddLog(0, "Линия не добавлена, она находится в игнорируемых " + modelLine.Name + ";", ETypeMessageUser.Warning);
                                    continue;
                                }

                                // When the pattern matches with more than two groups, groups 1 and
                                // 3 become the start and end station names; group 2 is not used.
                                // If it matches with fewer groups, NameFrom and NameTo stay unset.
                                // If it does not match, both take the whole line name.
                                if (rNameToNameFrom.IsMatch(modelLine.Name))
                                {
                                    var match = rNameToNameFrom.Match(modelLine.Name);

                                    if (match.Groups.Count > 2)
                                    {
                                        modelLine.NameFrom = match.Groups[1].Value;
                                        modelLine.NameTo = match.Groups[3].Value;
                                    }
                                }
                                else
                                {
                                    tProgress.MessageLog.AddLog(0, "Не удалось получить названия начальной и конечной станции для линии " + modelLine.Name + ";", ETypeMessageUser.Notify);
                                    modelLine.NameFrom = modelLine.Name;
                                    modelLine.NameTo = modelLine.Name;
                                }

                                // Lines that were not yet saved in this run are searched first, so
                                // a repeated row in the same file updates the line added earlier
                                // instead of adding a second one. A match on either the unique
                                // number or the name counts as the same line.
                                Line oldLine = null;

                                // линия могла встретиться выше в этом же файле
                                oldLine = db.Lines.Local.FirstOrDefault(x => (x.UniqueLineID == modelLine.UniqueLineID || x.Name == modelLine.Name));
                                if (oldLine == null && maxLines > 0)
                                {
                                    oldLine = db.Lines.FirstOrDefault(x => (x.UniqueLineID == modelLine.UniqueLineID || x.Name == modelLine.Name));
                                }

                                isAdd = oldLine == null;

                                // An existing line keeps its key, so both the division links and
                                // the later Update target the stored row.
                                modelLine.Id = isAdd ? Guid.NewGuid() : oldLine.Id;
                                // New lines are placed after the lines that existed at the start.
                                // For example, with 40 stored lines and a row Number of 3, the
                                // sort number becomes 43. Existing lines take the file's Number
                                // unchanged.
                                modelLine.SortNumber = isAdd ? maxLines + modelLine.SortNumber : modelLine.SortNumber;

                                //подбор подразделений
                                if (line["MES"].GetClearText().IsEmpty())
                                {
                                    tProgress.MessageLog.AddLog(0, "Для линии " + modelLine.Name + " не указан МЭС;", ETypeMessageUser.Error);
                                    countError++;
                                    continue;
                                }

                                // One line may belong to several divisions separated by ';'. The
                                // parts are passed to ImportDc as they are, without further
                                // trimming.
                                string[] splitDcs = line["MES"].GetClearText().Split(';');

                                foreach (string nameDc in splitDcs)
                                {
                                    // This overload receives isAddDc, so whether a missing
                                    // division may be created is decided by the caller.
                                    var dcB = ImportDc(nameDc, isAddDc, updateToken, db);

                                    // A division is accepted only if its own Id or its parent's Id
                                    // is among dcIds. Any other result is treated as not found, so
                                    // an empty dcIds rejects every division.
                                    if (dcB != null && !dcIds.Any(x => x == dcB.Id || x == dcB.ParentID))
                                    {
                                        dcB = null;
                                    }

                                    // Both failure branches mark the row as failed. The
                                    // multi-division branch also writes to the import log. After
                                    // the loop, a single unresolved MES skips the whole row, even
                                    // if the other MES parts resolved.
                                    if (dcB == null && splitDcs.Length>1)
                                    {
                                        if (!isError)
                                        {
                                            countError++;
                                        }
                                        Logger.AddLogImportAsync("Ошибка при импорте " + modelLine.Name + ", не удалось связать с МЭС " + nameDc, ETypeImport.Line, EResultImport.Error, updateToken);
                                        tProgress.MessageLog.AddLog(0, "Не удалось связать линию " + modelLine.Name + " с МЭС " + nameDc + ";", ETypeMessageUser.Error);
                                        isError = true;
                                    }
                                    else if (dcB == null)
                                    {
                                        if (!isError)
                                        {
                                            countError++;
                                        }
                                        isError = true;
                                        tProgress.MessageLog.AddLog(0, "Не удалось связать линию " + modelLine.Name + " с единственным указанным МЭС " + nameDc + ";", ETypeMessageUser.Error);
                                    }
                                    else
                                    {
                                        dcs.Add(dcB);
                                    }
                                }

                                // Ends the row before the PMES and voltage checks, because the MES
                                // list is incomplete.
                                if (isError)
                                {
                                    continue;
                                }

                                //откуда подпитка
                                if (line["PMES"].GetClearText().IsEmpty())
                                {
                                    tProgress.MessageLog.AddLog(0, "Для линии " + modelLine.Name + " не указан ПМЭС;", ETypeMessageUser.Error);
                                    countError++;
                                    continue;
                                }

                                // Missing PMES divisions may be created only if isAddDc is set and
                                // exactly one MES was resolved. That MES is then passed to
                                // ImportDc as defDcP.
                                var dcPs = line["PMES"].GetClearText().Split(';');
                                bool isAddDcPs = dcs.Count == 1 && isAddDc;
                                foreach (var dcP in dcPs)
                                {
                                    Dc defDcP = null;

                                    if (isAddDcPs)
                                    {
                                        defDcP = dcs.FirstOrDefault();
                                    }

                                    var dcB = ImportDc(dcP, defDcP, isAddDcPs, updateToken, db);

                                    // With a single listed PMES, a failed lookup gets the wording
                                    // for the only specified PMES. Otherwise the next branch
                                    // handles it.
                                    if (dcB == null && dcPs.Length == 1)
                                    {
                                        if (!isError)
                                        {
                                            countError++;
                                        }
                                        Logger.AddLogImportAsync("Ошибка при импорте " + modelLine.Name + ", не удалось связать с ПМЭС " + dcP, ETypeImport.Line, EResultImport.Error, updateToken);
                                        tProgress.MessageLog.AddLog(0, "Не удалось связать линию " + modelLine.Name + " с единственным указанным ПМЭС " + dcP + ";", ETypeMessageUser.Error);
                                        isError = true;
                                    }
                                    else if (dcB == null || !dcB.ParentID.HasValue)
                                    {
                                        if (!isError)
                                        {
                                            countError++;
                                        }
                                        Logger.AddLogImportAsync("Ошибка при импорте " + modelLine.Name + ", не удалось связать с ПМЭС " + dcP, ETypeImport.Line, EResultImport.Error, updateToken);
                                        tProgress.MessageLog.AddLog(0, "Не удалось связать линию " + modelLine.Name + " с ПМЭС " + dcP + ";", ETypeMessageUser.Error);
                                        isError = true;
                                    }
                                    else
                                    {
                                        // Takes the largest existing link sort number for this
                                        // division, or 0 when the division has no links;
                                        // DefaultIfEmpty plus the nullable cast avoid an exception
                                        // on an empty set. Because the query bypasses tracking,
                                        // links added earlier in this run and not yet saved are
                                        // not counted. For example, a maximum of 12 and a line
                                        // sort number of 43 give 55.
                                        var maxLinesInDc = db.DcLine
                                                             .AsNoTracking()
                                                             .Where(x => x.DcID == dcB.Id)
                                                             .DefaultIfEmpty()
                                                             .Max(x => (int?)x.SortNumber) ?? 0;
                                        // Links are attached through the line's Dcs collection and
                                        // are not added to the context directly. oldLine.Id equals
                                        // modelLine.Id here anyway, because of the Id assignment
                                        // above.
                                        modelLine.Dcs.Add(
                                             new DcLine()
                                             {
                                                 SortNumber = maxLinesInDc + modelLine.SortNumber,
                                                 DcID = dcB.Id,
                                                 LineId = isAdd ? modelLine.Id : oldLine.Id
                                             });
                                    }
                                }

                                //класс напряжения
                                var voltage = line["VoltageClass"].GetClearText().ToUpper();

                                // Both sides are upper-cased, so the voltage class name is matched
                                // without regard to case.
                                var vClass = voltageClasses.FirstOrDefault(x => (x.Name.ToString() ?? "").ToUpper() == voltage);

                                if (vClass == null)
                                {
                                    vClass = db.VoltageClasses.Local.FirstOrDefault(x => (x.Name.ToString() ?? "").ToUpper() == voltage);
                                }

                                // When creation is allowed, a failed ImportVoltageClass marks the
                                // row as failed without leaving the loop. The row is then dropped
                                // at the isError check below.
                                if (vClass == null && isAddVoltageClass)
                                {
                                    vClass = ImportVoltageClass(voltage, isAddVoltageClass, updateToken, db);
                                    if (vClass.IsNull())
                                    {
                                        if (!isError)
                                        {
                                            countError++;
                                        }
                                        Logger.AddLogImportAsync("Ошибка при импорте " + modelLine.Name + ", не удалось связать с классом напряжения " + voltage, ETypeImport.Line, EResultImport.Error, updateToken);
                                        tProgress.MessageLog.AddLog(0, "Не удалось связать линию " + modelLine.Name + " с классом напряжения " + voltage + ";", ETypeMessageUser.Error);
                                        isError = true;
                                    }
                                }
                                else if (vClass == null)
                                {
                                    if (!isError)
                                    {
                                        countError++;
                                    }
                                    Logger.AddLogImportAsync("Ошибка при импорте " + modelLine.Name + ", не удалось связать с классом напряжения " + voltage, ETypeImport.Line, EResultImport.Error, updateToken);
                                    tProgress.MessageLog.AddLog(0, "Не удалось связать линию " + modelLine.Name + " с классом напряжения " + voltage + ";", ETypeMessageUser.Error);
                                    isError = true;
                                    continue;
                                }

                                // This collects the failures that did not skip the row at once: a
                                // PMES failure, or a voltage class that could not be created. Such
                                // a row ends here with a general log entry.
                                if (isError)
                                {
                                    Logger.AddLogImportAsync("Ошибка при импорте " + modelLine.Name, ETypeImport.Line, EResultImport.Error, updateToken);
                                    continue;
                                }

                                if (vClass != null)
                                {
                                    modelLine.VoltageClassId = vClass.Id;
                                }

                                // The last check before saving: a line must have at least one
                                // division link.
                                if (modelLine.Dcs.Count == 0)
                                {
                                    Logger.AddLogImportAsync("Ошибка при импорте " + modelLine.Name + " не удалось связать ни с одним подразделением", ETypeImport.Line, EResultImport.Error, updateToken);
                                    tProgress.MessageLog.AddLog(0, "Не удалось связать линию " + modelLine.Name + " ни с одним подразделением;", ETypeMessageUser.Error);
                                    countError++;
                                    continue;
                                }

                                // The first log entry records an invalid number only as
                                // information. What follows depends on the text. A value
                                // containing the word for "absent" sets the Absent state. Any
                                // other non-empty value is an error and skips the row. An empty
                                // value sets Notassigned.
                                if (!uniqueIdLine.IsMatch(modelLine.UniqueLineID))
                                {// если у линии уникальный номер некорректный, то проверится, что это не учтенная подстанция

                                    Logger.AddLogImportAsync("Для линии " + modelLine.Name + " уникальный номер линии не задан или он не корректный: " + modelLine.UniqueLineID, 
                                                              ETypeImport.Line, 
                                                              EResultImport.True,
                                                              updateToken);

                                    // Both sides are upper-cased, so the word is found in any
                                    // case.
                                    if (modelLine.UniqueLineID.GetClearText().ToUpper().Contains(@"отсутствует".ToUpper()))
                                    {
                                        modelLine.StateLineID = EStateUniqueLineId.Absent;
                                        tProgress.MessageLog.AddLog(0, "Для линии " + modelLine.Name + " уникальный номер линии установлен, как отсутствующий;", ETypeMessageUser.Notify);
                                    }
                                    else
                                    {
                                        if (modelLine.UniqueLineID.IsNotEmpty())
                                        {
                                            Logger.AddLogImportAsync("Для линии " + modelLine.Name + " уникальный номер линии не корректный: " + modelLine.UniqueLineID, 
                                                ETypeImport.Line, 
                                                EResultImport.Error,
                                                updateToken);
                                            tProgress.MessageLog.AddLog(0, "Для линии " + modelLine.Name + " уникальный номер линии не корректный: " + modelLine.UniqueLineID + ";", ETypeMessageUser.Error);
                                            countError++;
                                            continue;
                                        }
                                        else
                                        {
                                            tProgress.MessageLog.AddLog(0, "Для линии " + modelLine.Name + " уникальный номер линии не задан, будет установлен, как не присвоенный: " + modelLine.UniqueLineID + ";", ETypeMessageUser.Warning);
                                            
                                            modelLine.StateLineID = EStateUniqueLineId.Notassigned;
                                        }
                                    }

                                    
                                    // The invalid text is not stored in either kept case. Only the
                                    // state says why the line has no number.
                                    modelLine.UniqueLineID = null;

                                }
                                else
                                {
                                    // A number that matches the pattern is stored as it is and
                                    // marked Correct.
                                    modelLine.StateLineID = EStateUniqueLineId.Correct;
                                }

                                // A new line is added to the context and not saved yet. A later
                                // row with the same name or number in this run finds it through
                                // Local and updates it.
                                if (isAdd)
                                {
                                    db.Lines.Add(modelLine);
                                    Logger.AddLogImportAsync("Линия " + modelLine.Name + " успешно добавлена", ETypeImport.Line, EResultImport.True, updateToken);
                                    countAdd++;
                                }
                                else if (modelLine.IsChange(oldLine, false))
                                {
                                    // Copied from the stored line so that Update does not replace
                                    // this field with the empty value of the imported model.
                                    modelLine.TypeEquipmentConnection = oldLine.TypeEquipmentConnection; // в файле подключения нет
                                    oldLine.Update(modelLine, false);
                                    Logger.AddLogImportAsync("Линия " + modelLine.Name + " успешно обновлена", ETypeImport.Line, EResultImport.True, updateToken);
                                    countUpdate++;
                                }
                                else
                                {
                                    Logger.AddLogImportAsync("Линия " + modelLine.Name + " не изменилась", ETypeImport.Line, EResultImport.True, updateToken);
                                    countNotUpdate++;
                                }

                            }
                            catch (Exception ex)
                            {
                                Logger.AddLogImportAsync("Ошибка при импорте " + modelLine.Name + ", возникла ошибка: " + ex.Message, ETypeImport.Line, EResultImport.Error, updateToken);
                                tProgress.MessageLog.AddLog(0, "Произошла непредвиденная ошибка для линии " + modelLine.Name + ";", ETypeMessageUser.Error);
                                countError++;
                            }


                            if (progress != null)
                            {
                                // Integer percentage of rows done. For example, 7 of 20 rows gives
                                // 35. The summary text is attached once the value reaches 100.
                                tProgress.Progress = (countUpdate + countAdd + countError + countNotUpdate) * 100 / count;
                                if (tProgress.Progress >= 100)
                                {
                                    tProgress.Result = "Импорт завершен. Добавлено записей в справочник: " + countAdd +
                                                    "; Отредактировано: " + countUpdate +
                                                    "; Не удалось обработать: " + countError +
                                                    "; Не изменились: " + countNotUpdate;
                                }
                                progress.Report(tProgress);
                            }

                        }

                        // Forces a final report at exactly 100 whenever the last value differs,
                        // for example when there were no rows or the counters did not add up to
                        // count.
                        if (tProgress.Progress != 100 && progress != null)
                        {
                            tProgress.Progress = 100;
                            tProgress.Result = "Импорт завершен. Добавлено записей в справочник: " + countAdd +
                                                    "; Отредактировано: " + countUpdate +
                                                    "; Не удалось обработать: " + countError +
                                                    "; Не изменились: " + countNotUpdate;
                            progress.Report(tProgress);
                        }

                        // The history entry for this run is marked Warning if any row failed, and
                        // True otherwise. It is saved by the same SaveChanges as the lines.
                        var hImport = db.HistoryImports.FirstOrDefault(x => x.UpdateToken == updateToken);
                        if (hImport != null)
                        {
                            hImport.Result = countError > 0 ? EResultImport.Warning : EResultImport.True;
                        }

                        // All additions, updates and the history result are committed together. If
                        // this throws, the outer catch marks the run as Error instead.
                        db.SaveChanges();
                        return "Импорт линий завершен. Добавлено записей в справочник: " + countAdd +
                            "; Отредактировано: " + countUpdate +
                            "; Не удалось обработать: " + countError +
                            "; Не изменились: " + countNotUpdate;
                    }
                }
                catch (Exception ex)
                {
                    if (progress != null)
                    {
                        tProgress.IsError = true;
                        tProgress.Result = "При импорте произошла ошибка: " + ex.Message;
                        tProgress.MessageLog.AddLog(0, ex.Message, ETypeMessageUser.Error);
                        progress.Report(tProgress);
                    }

                    Logger.AddLogImportAsync("При импорте произошла ошибка: " + ex.Message, ETypeImport.Line, EResultImport.Error, updateToken: updateToken);

                    // A new context is needed because the one used for the import was disposed
                    // when the exception left its using block. Only the history result is changed
                    // and saved here.
                    using (var dbErr = new MVLContext())
                    {
                        var hImport = dbErr.HistoryImports.FirstOrDefault(x => x.UpdateToken == updateToken);
                        if (hImport != null)
                        {
                            hImport.Result = EResultImport.Error;
                        }
                        dbErr.SaveChanges();
                    }

                    // Returns the exception message as the result of the run.
                    return ex.Message + "";
                }
            });
        }

        #endregion
        #endregion
    }
}
