/*
 * Imports transmission lines from records, matching each one against the stored lines and then
 * either updating it, adding a DC link, counting it as unchanged, or creating a new line. Each
 * record is validated for names and an association. It gets an identifier string built from its
 * codes, a length and electrical parameters scaled by that length, and a voltage class. Existing
 * lines are found by end names, name or identifier, length, voltage class and PMES code. When
 * isAddDc is set, DC links (and station info for new lines) are attached using the first entry of
 * dcIds. Everything is saved in one SaveChanges, and the import history entry for updateToken gets
 * the run's outcome.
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
        #region Линии
        /// <summary>
        /// Загрузка списка линий
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="updateToken"></param>
        /// <returns></returns>
        public static async Task<string> EquipmentsAsync(IList<SqlDataRecord> lines,
            Guid updateToken,
            IProgress<TaskProgress> progress = null,
            TaskProgress tProgress = null,
            bool isAddDc = false,
            Guid[] dcIds = null,
            bool isAddVoltageClass = true)
        {
            // The EF work runs on a thread-pool thread. When progress is non-null, tProgress must
            // be non-null as well.
            return await Task.Run(() =>
            {
                try
                {
                    using (var context = new MVLContext())
                    {
                        var countAdd = 0;
                        var countUpdate = 0;
                        var countError = 0;
                        var countDuplicate = 0;

                        // The query is tracked, so a matched line can be updated in place through
                        // the context. Each FirstOrDefault below queries the database, so lines
                        // added earlier in this run but not yet saved are not returned.
                        var watchLine = context.Lines.Include(x => x.LinesStationsInfo);

                        // The first record is reported as row 3, because num is incremented before
                        // use.
                        var num = 2;
                        foreach (var item in lines)
                        {
                            #region Replay
                            if (progress != null)
                            {
                                // The percentage is computed before the current record is
                                // processed. With 5 lines the reports are 0, 20, 40, 60 and 80,
                                // and the 100 report comes after the loop.
                                tProgress.Progress = (countUpdate + countAdd + countError + countDuplicate) * 100 / lines.Count;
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
                            var codeP = item["PMES"]?.ToString().Trim();
                            var codeLine = item["CodeLine"]?.ToString().Trim();
                            var nameDP = item["DispName"]?.ToString().Trim();
                            var nameAss = item["Associathion"]?.ToString().Trim();
                            // DPId and DcVersion are kept only when the record holds a boxed int.
                            // Any other value becomes null.
                            var dPId = (item["DPId"] as int?).IsNull() ? null : ((int)item["DPId"]).ToString();
                            var uniqueLineId = item["UniqueLineId"]?.ToString().Trim();
                            var voltageClass = item["VoltageClass"]?.ToString().Trim();
                            var nameFrom = item["NameFrom"]?.ToString().Trim();
                            var nameTo = item["NameTo"]?.ToString().Trim();
                            var i1Temp = item["CableLength"]?.ToString().Trim();
                            var i2Temp = item["CableLengthNotSoil"]?.ToString().Trim();
                            var r0Temp = item["R0"]?.ToString().Trim();
                            var x0Temp = item["X0"]?.ToString().Trim();
                            var dcVersion = (item["DcVersion"] as int?).IsNull() ? null : ((int)item["DcVersion"]).ToString();
                            var dcName = item["DcName"]?.ToString().Trim();
                            var x1Temp = item["LineLength"]?.ToString().Trim();
                            var bTemp = item["B"]?.ToString().Trim();
                            
                            var line = new Line();
                            line.Name = nameDP ?? "";
                            // Only a string LineName is cleaned; anything else gives an empty
                            // name.
                            var lineName = (item["LineName"] as string)?.GetXmlClearText() ?? "";
                            line.OldLineName = lineName;
                            line.NameFrom = nameFrom ?? "";
                            line.NameTo = nameTo ?? "";
                            line.PmesCode = codeP;
                            // Without a PMES code, a fresh Guid is appended, so the identifier
                            // differs on every run. For codeLine "12", name "A", dPId "5" and
                            // uniqueLineId "U", the PMES branch gives UniqueLineID
                            // "12_A_Pgi:5_Uni:U" and codeLine "CD12_A_Pgi:5_Uni:U".
                            if (line.PmesCode.IsEmpty())
                            {
                                line.UniqueLineID = codeLine + "_" + line.Name + "_Pgi:" + dPId + "_Uni:" + uniqueLineId + "_" + Guid.NewGuid();
                                codeLine = "CD" + codeLine + "_" + line.Name + "_Pgi:" + dPId + "_Uni:" + uniqueLineId + "_" + Guid.NewGuid();
                            }
                            
                            else
                            {
                                line.UniqueLineID = codeLine + "_" + line.Name + "_Pgi:" + dPId + "_Uni:" + uniqueLineId;
                                codeLine = "CD" + codeLine + "_" + line.Name + "_Pgi:" + dPId + "_Uni:" + uniqueLineId;
                            }
                            Logger.AddLogImportAsync("Импорт КО для линии " + line.Name +": код линии " + codeLine, ETypeImport.ApplyFile, EResultImport.Info, updateToken);


                            // The null-conditional tests compare with true, so a null DispName,
                            // NameFrom or NameTo is not rejected here. Those values have already
                            // become "" on the line. The row is rejected only when both LineName
                            // and UniqueLineId are empty.
                            if (nameDP?.IsEmpty() == true || nameFrom?.IsEmpty() == true || nameTo?.IsEmpty() == true || (lineName.IsEmpty() && uniqueLineId.IsEmpty()))
                            {
                                Logger.AddLogImportAsync("Ошибка при импорте КО для линии " + lineName + ", указано не полное наименование диспетчерского имени, подстанции или ид линии", ETypeImport.ApplyFile, EResultImport.Error, updateToken);
                                tProgress?.MessageLog.AddLog(0, "Указано не полное наименование диспетчерского имени, подстанции или ид линии " + lineName + ", строка " + num + ";");
                                countError++;
                                continue;
                            }

                            // The comparison ignores case. It also catches two missing end names,
                            // since both became "".
                            if (line.NameFrom.ToUpper() == line.NameTo.ToUpper())
                            {
                                Logger.AddLogImportAsync("Ошибка при импорте КО для линии " + lineName + ", Подстанция \"от\" совпадает с подстанцией \"до\"", ETypeImport.ApplyFile, EResultImport.Error, updateToken);
                                tProgress?.MessageLog.AddLog(0, "Подстанция \"от\" совпадает с подстанцией \"до\" для линии " + lineName + ", строка " + num + ";");
                                countError++;
                                continue;
                            }

                            // The association is resolved by name, and isAddVoltageClass is passed
                            // through as the add flag. A row without an association is rejected.
                            line.AssociationId = ImportAssociation(nameAss, isAddVoltageClass, updateToken, context)?.Id;
                            if (line.AssociationId.IsNull())
                            {
                                Logger.AddLogImportAsync("Ошибка при импорте КО для линии " + lineName + ", Не задана ассоциация ДП ОДУ", ETypeImport.ApplyFile, EResultImport.Error, updateToken);
                                tProgress?.MessageLog.AddLog(0, "Не задана ассоциация ДП ОДУ для линии " + lineName + ", строка " + num + ";");
                                countError++;
                                continue;
                            }

                            // The length comes from GetVersionLine. It stays 0 when no length is
                            // returned, and is rounded otherwise.
                            var versionLine = WorkLineInList.GetVersionLine(item, new List<string>(), context);

                            line.Length = 0;
                            if (versionLine.lengthImport != null)
                            {
                                line.Length = (double)versionLine.lengthImport;
                                line.Length = ConverterEnums.Round(line.Length);
                            }
                            // This overwrites UniqueLineID using the already prefixed codeLine and
                            // a version suffix. Continuing the example with version 3, it gives
                            // "CD12_A_Pgi:5_Uni:U_A_Pgi:5_Uni:U,v:3". Without DcVersion, the
                            // current time is used instead.
                            line.UniqueLineID = codeLine + "_" + line.Name + "_Pgi:" + dPId + "_Uni:"
                                + uniqueLineId + ",v:" + (dcVersion.IsEmpty() ? DateTime.Now.ToString() : dcVersion);
                            // Расчёт и нормализация
                            if (i1Temp.IsNotEmpty()) line.CableLength = i1Temp.ToDouble().IsNull() ? line.CableLength : 1000 * ((double)i1Temp.ToDouble());
                            if (i2Temp.IsNotEmpty()) line.CableLengthNotSoil = i2Temp.ToDouble().IsNull() ? line.CableLengthNotSoil : 1000 * ((double)i2Temp.ToDouble());
                            // The soil length is what remains of the total after both cable
                            // lengths, scaled back down. For Length 10, CableLength input 2
                            // (stored as 2000) and not-in-soil input 0.5 (stored as 500), the
                            // result is 10 - 2 - 0.5 = 7.5.
                            line.CableLengthInSoil = line.Length - line.CableLength / 1000 - line.CableLengthNotSoil / 1000;
                            // R0 and X0 are read as per-length values and multiplied by the line
                            // length, then rounded. For example, an R0 of 0.1 on a 10-long line
                            // gives 1. B is stored as read.
                            if (r0Temp.IsNotEmpty()) line.R0 = r0Temp.ToDouble().IsNull() ? line.R0 : ConverterEnums.Round((double)r0Temp.ToDouble() * line.Length);
                            if (x0Temp.IsNotEmpty()) line.X0 = x0Temp.ToDouble().IsNull() ? line.X0 : ConverterEnums.Round((double)x0Temp.ToDouble() * line.Length);
                            if (bTemp.IsNotEmpty()) line.B = bTemp.ToDouble().IsNull() ? line.B : (double)bTemp.ToDouble();
                            // Without DcVersion, the version is the current time. That makes the
                            // equality check with the stored version below depend on the moment of
                            // import.
                            line.Version = (dcVersion.IsEmpty() ? DateTime.Now.ToString() : dcVersion);

                            var LineVoltageClass = ImportVoltageClass(voltageClass, isAddVoltageClass, updateToken, context);
                            // When the voltage class does not resolve, VoltageClassId is null. A
                            // stored line then matches only if it also has no voltage class.
                            line.VoltageClassId = LineVoltageClass.IsNotNull() ? LineVoltageClass.Id : new System.Nullable<Guid>();

                            //Проверка на наличие оборудования
                            var tLine = watchLine.FirstOrDefault(x => x.NameFrom.ToUpper() == line.NameFrom.ToUpper() && x.NameTo.ToUpper() == line.NameTo.ToUpper() && (x.Name.ToUpper() == line.Name.ToUpper() || x.UniqueLineID.ToUpper() == line.UniqueLineID.ToUpper())
                                && ((x.Length == line.Length && x.VoltageClassId == line.VoltageClassId && (line.PmesCode ?? "") == (x.PmesCode ?? ""))
                                ));
                            // When a matching line is found but IsChange returns false, neither
                            // branch runs: nothing is written and no counter changes for that row.
                            if (tLine.IsNotNull()
                                && tLine.IsChange(line, !isAddDc))
                            {
                                // A matching line with the same version string is counted as
                                // unchanged and left as it is.
                                if (tLine.Version == line.Version)
                                {
                                    Logger.AddLogImportAsync("Номер версии не изменился. Линия успешно импортирована " + codeLine + (tLine.PmesCode.IsNull() ? " без кода pmes" : ""), ETypeImport.ApplyFile, EResultImport.Success, updateToken);
                                    countDuplicate++;
                                }
                                else
                                {
                                    // The stored Id is copied so that SetValues below keeps the
                                    // existing key.
                                    line.Id = tLine.Id;
                                    if (isAddDc)
                                    {
                                        // The new DC link is added only when no existing link has
                                        // a code equal to codeLine, ignoring case. With isAddDc,
                                        // dcIds must contain at least one entry, because index 0
                                        // is used.
                                        var countDuplicatePGIID = 0;
                                        line.Dcs = tLine.Dcs ?? new List<DcLine>();
                                        foreach (var item0 in line.Dcs)
                                        {
                                            if (string.Compare(item0.Code, codeLine, true) == 0)
                                            {
                                                countDuplicatePGIID++;
                                            }
                                        }

                                        if (line.Dcs.Count <= 0 || countDuplicatePGIID <= 0)
                                        {
                                            line.Dcs.Add(new DcLine() { Code = codeLine, DcID = dcIds[0] });
                                            context.DcLine.Add(line.Dcs.Last());
                                            Logger.AddLogImportAsync("Добавлено dc-line в " + codeLine + " " + line.PmesCode, ETypeImport.ApplyFile, EResultImport.Success, updateToken);
                                        }
                                        else
                                        {
                                            // A line that already carries this DC code is counted
                                            // as unchanged and skipped, without its scalar values
                                            // being updated.
                                            Logger.AddLogImportAsync("Линия с таким dc-line (и, возможно, с другими непроверенными параметрами) обнаружена в импортируемом файле. Пропуск линии: " + codeLine, ETypeImport.ApplyFile, EResultImport.Success, updateToken);
                                            countDuplicate++;
                                            continue; //Пропуск дубликата
                                        }
                                    }

                                    // SetValues copies the new line's scalar values onto the
                                    // tracked stored line. The DC link added above is saved
                                    // through the context's DcLine set.
                                    context.Entry(tLine).CurrentValues.SetValues(line);
                                    Logger.AddLogImportAsync("Линия успешно обновлена " + codeLine + (tLine.PmesCode.IsNull() ? " без кода pmes" : ""), ETypeImport.ApplyFile, EResultImport.Success, updateToken);
                                    countUpdate++;
                                }
                            }
                            else if (tLine.IsNull())
                            {
                                // A new line's name gets identifying suffixes. With name "A", PMES
                                // "P1" and UID "U", plus isAddDc, it becomes "A - pmes:P1 - UID:U
                                // - z2 - pmes:P1". Without a PMES code it becomes "A - pmes:null -
                                // UID:U - z1".
                                line.Name = line.Name + " - pmes:" + (line.PmesCode ?? "null") + (uniqueLineId.IsNotEmpty() ? " - UID:" + uniqueLineId : "");
                                if (isAddDc)
                                {
                                    line.Name = line.Name + ((line.PmesCode ?? "").IsEmpty() ? " - z1" : " - z2");
                                    line.Name = line.Name + ((line.PmesCode ?? "").IsEmpty() ? "" : " - pmes:" + line.PmesCode);
                                    line.Dcs = new List<DcLine>();
                                    line.Dcs.Add(new DcLine() { Code = codeLine, DcID = dcIds[0] });
                                    Logger.AddLogImportAsync("Добавлено dc-line в " + codeLine + " " + line.PmesCode, ETypeImport.ApplyFile, EResultImport.Success, updateToken);

                                    // Station info records are built from the new line's codes,
                                    // end names and voltage class, and are added to the context
                                    // alongside it.
                                    line.LinesStationsInfo = GetLinesStationsInfo(line, line.PmesCode, line.UniqueLineID, line.NameFrom, line.NameTo, line.VoltageClassId);
                                    context.LinesStationsInfo.AddRange(line.LinesStationsInfo);

                                    context.DcLine.Add(line.Dcs.Last());
                                }
                                // The line is only added to the context here; it is stored by the
                                // SaveChanges after the loop.
                                context.Lines.Add(line);
                                Logger.AddLogImportAsync("Линия успешно добавлена " + codeLine + (line.PmesCode.IsNull() ? " без кода pmes" : ""), ETypeImport.ApplyFile, EResultImport.Success, updateToken);
                                countAdd++;
                            }
                            #endregion
                        }
                        #region Replay
                        // The final report always shows 100 with the counter summary, including
                        // when lines is empty and the loop never ran.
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

                        // The history entry for this import gets Warning if any row failed,
                        // otherwise Success, and is saved with the imported lines.
                        var result = context.HistoryImports.FirstOrDefault(x => x.UpdateToken == updateToken);
                        if (result.IsNotNull())
                        {
                            result.Result = countError > 0 ? EResultImport.Warning : EResultImport.Success;
                        }

                        // This single save commits every line, DC link and station info record
                        // from the run. An exception before it leaves nothing from the run stored.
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
                    if (progress != null)
                    {
                        tProgress.IsError = true;
                        tProgress.Result = "При импорте произошла ошибка: " + ex.Message;
                        tProgress.MessageLog.AddLog(0, ex.Message);
                        progress.Report(tProgress);
                    }
                    #endregion
                    Logger.AddLogImportAsync("При импорте произошла ошибка: " + ex.Message, ETypeImport.ApplyFile, EResultImport.Error, updateToken);
                    // The main context is already disposed, so a separate context marks the
                    // history entry as Error. The exception message is then returned in place of
                    // the summary.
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
