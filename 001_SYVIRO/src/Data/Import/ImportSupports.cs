/*
 * Imports the spans of one line from SqlDataRecord rows on a thread-pool task, using one
 * MVLContext for the whole run. Each row is checked (number pattern, coordinates) and turned into
 * a Models.Span. That span is matched by SortNumber against the line's stored spans and linked to
 * drag marks through its Mark and Mark2 text, then added if new or updated if changed. Counters
 * for added, updated, failed and unchanged rows drive the progress reports through tProgress. A
 * single SaveChanges after the loop commits every row and the HistoryImport result found by
 * updateToken; on an outer failure a fresh context marks that history as Error and the exception
 * message is returned.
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
        #region Span

        /// <summary>
        /// Импортировать опоры
        /// </summary>
        /// <param name="spans">Данные для импорта</param>
        /// <param name="lineId">Id линии</param>
        /// <param name="progress">IProgress</param>
        /// <param name="tProgress">Данные о процессе импорта</param> 
        /// <param name="updateToken">Токен обновления</param>
        /// <returns></returns>
        internal static async Task<string> SpansImport(ESpanImport typeImport, IList<SqlDataRecord> spans, Guid lineId, IProgress<TaskProgress> progress, TaskProgress tProgress, Guid updateToken)
        {
            // The import itself is synchronous and runs inside Task.Run, so the EF calls and
            // logging happen on a thread-pool thread while the caller awaits the summary string or
            // error message.
            return await Task.Run(() =>
            {
                try
                {
                    // One context serves every row: spans are added or updated on it during the
                    // loop, and nothing reaches the database until the single SaveChanges after
                    // it.
                    using (var db = new MVLContext())
                    {
                        // Each row that reaches a verdict raises one of these counters; together
                        // they feed the progress percentage and the summary texts.
                        int countAdd = 0;
                        int countUpdate = 0;
                        int countError = 0;
                        int countNotUpdate = 0;

                        // Denominator of the progress percentage; with an empty input the loop
                        // never runs, so no division by zero happens and the block after the loop
                        // reports 100.
                        int countImport = spans.Count();

                        // Sort numbers of rows that threw in the per-row catch; later rows with
                        // the same number are skipped.
                        List<int?> unAddSpan = new List<int?>();

                        // Loaded with tracking, so values copied onto these entities are written
                        // by the final SaveChanges; rows are matched against this list by
                        // SortNumber only.
                        var oldsSpan = db.Spans.Where(x => x.LineID == lineId).ToList();

                        // All drag marks, read once without tracking and searched in memory for
                        // every row.
                        var dragmarks = db.DragMarks.AsNoTracking().ToList();


                        // Voltage class of the line being imported; it may be null, which widens
                        // the drag-mark filter below.
                        var voltageClass = db.VoltageClasses.FirstOrDefault(x => x.Line.Any(y => y.Id == lineId));

                        foreach (var span in spans)
                        {
                            // A blank span is created first so the catch block can still read
                            // SortNumber and NumberPP when the row fails before the real model is
                            // built.
                            var modelSpan = new Models.Span();
                            try
                            {
                                int countIncorrectCoord = 0;
                                // An empty IsM2 cell counts as 0; only the value 1 later marks the
                                // span as an M2 span.
                                int isM2 = span["IsM2"].IsEmpty() ? 0 : span["IsM2"].ToInt();

                                int numberPP = span["NumberPP"].ToInt();

                                Regex rx;

                                // Both branches pick rNumberPPAny, so the number check is the same
                                // for every ESpanImport value.
                                switch (typeImport)
                                {
                                    case ESpanImport.Files:
                                        {
                                            rx = rNumberPPAny;
                                        }
                                        break;
                                    default:
                                        {
                                            rx = rNumberPPAny;
                                        }
                                        break;
                                }


                                // A number text that doesn't match the pattern rejects the row: it
                                // is written to the import log and the user message log, counted
                                // as an error, and skipped.
                                if (!rx.IsMatch(span["NumberPP"].GetClearText()))
                                {
                                    Logger.AddLogImportAsync("Ошибка при импорте номер опоры не соответствует формату, опора отменена" + span["NumberPP"].GetClearText(), ETypeImport.Span, updateToken:updateToken);
                                    tProgress.MessageLog.AddLog(0, "Ошибка при импорте номер опоры не соответствует формату, опора отменена" + span["NumberPP"].GetClearText() + ";", ETypeMessageUser.Error);
                                    countError++;
                                    continue;
                                }

                                // Rows sharing a sort number with a row that already threw are
                                // dropped with only a log entry and no counter, so the percentage
                                // can stay below 100 and the block after the loop has to finish
                                // it.
                                if (unAddSpan.Any(x => x == numberPP))
                                {
                                    Logger.AddLogImportAsync("Ошибка при импорте, опора отменена, т.к. не удалось корректно связать с опорой БД с номером ПП" + numberPP, ETypeImport.Span, updateToken: updateToken);
                                    continue;
                                }

                                #region проверка на корерктность координат

                                // Latitude (Y) and longitude (X) are checked separately; each
                                // empty or non-matching value adds to countIncorrectCoord and
                                // writes its own message. The row is rejected further down rather
                                // than here, so both bad coordinates get reported.
                                if (span["CoordinateY"].GetClearText().IsEmpty()
                                    || !rCoord.IsMatch(span["CoordinateY"].GetClearText()))
                                {
                                    countIncorrectCoord++;
                                    Logger.AddLogImportAsync("Ошибка: координаты опоры в линии некорректны. Опора № " + span["NumberPP"].GetClearText(), ETypeImport.Span, updateToken: updateToken);
                                    tProgress.MessageLog.AddLog(0, "Ошибка: координаты опоры в линии некорректны. Опора № " + span["NumberPP"].GetClearText() + ";", ETypeMessageUser.Error);
                                }


                                if (span["CoordinateX"].GetClearText().IsEmpty()
                                    || !rCoord.IsMatch(span["CoordinateX"].GetClearText()))
                                {
                                    countIncorrectCoord++;
                                    Logger.AddLogImportAsync("Ошибка: координаты опоры в линии некорректны. Опора № " + span["NumberPP"].GetClearText(), ETypeImport.Span, updateToken: updateToken);
                                    tProgress.MessageLog.AddLog(0, "Ошибка: координаты опоры в линии некорректны. Опора № " + span["NumberPP"].GetClearText() + ";", ETypeMessageUser.Error);
                                }

                                #endregion

                                // Builds the candidate span: number 12 with IsM2 = 1 gives
                                // NumberPP "12м2" and IsM2 true, while 0 or any other value gives
                                // "12" and false, and SortNumber stays 12 either way.
                                modelSpan = new Models.Span()
                                {
                                    SortNumber = numberPP,
                                    NumberPP = isM2 == 1 ? numberPP + @"м2" : "" + numberPP,
                                    Name = span["UniqueSpanID"].GetClearText(),//номерФИАС опоры
                                    CoordinateX = span["CoordinateX"].GetClearText(),//координата по долготе W
                                    CoordinateY = span["CoordinateY"].GetClearText(),//координата по широте N
                                    Mark = span["Mark"].GetClearText(),
                                    Mark2 = span["Mark2"].GetClearText(),
                                    IsM2 = isM2 == 1 ? true : false,
                                };

                                // Rejects the row when a coordinate failed or when the composed
                                // NumberPP, possibly with the м2 suffix, no longer matches the
                                // pattern. The number message is written only when the coordinates
                                // were fine, since coordinate failures were reported above.
                                if (countIncorrectCoord > 0 || !rx.IsMatch(modelSpan.NumberPP))
                                {
                                    if (countIncorrectCoord == 0)
                                    {
                                        Logger.AddLogImportAsync("Ошибка при импорте, опора отменена, т.к. не корректный номер ПП" + modelSpan.NumberPP,
                                                                ETypeImport.Span,
                                                                EResultImport.Error,
                                                                updateToken: updateToken);

                                        tProgress.MessageLog.AddLog(0, "Ошибка при импорте, опора " + modelSpan.NumberPP + ", т.к. не корректный номер ПП;", ETypeMessageUser.Error);
                                    }

                                    countError++;
                                    continue;
                                }

                                modelSpan.LineID = lineId;

                                //сравнение полученной опоры со старыми
                                Models.Span oldSpan = oldsSpan
                                                        .FirstOrDefault(x =>
                                                            x.SortNumber == modelSpan.SortNumber);


                                // Matching by SortNumber alone means rows "12" and "12м2" both
                                // find the stored span with SortNumber 12; oldsSpan holds only
                                // spans loaded before the loop.
                                bool isAdd = oldSpan == null;

                                // A matched span keeps its stored Id so the candidate and the
                                // stored entity share a key; new spans get a fresh Guid because
                                // the Span key is configured as never generated by the database.
                                modelSpan.Id = isAdd ? Guid.NewGuid() : oldSpan.Id;

                                //добавление параметров
                                var tempDragMark = dragmarks.Any(x => isM2 > 0
                                                                         ? string.Concat((x.Value + "" ?? "").Where(char.IsNumber)) == span["Mark2"].GetClearText()
                                                                         : string.Concat((x.Value + "" ?? "").Where(char.IsNumber)) == span["Mark"].GetClearText());
                                // tempDragMark, computed just above, is true when some drag mark's
                                // Value reduced to its digits equals the Mark text, or the Mark2
                                // text when IsM2 > 0; a Value of "AB-12", for example, reduces to
                                // "12".
                                string markValue;

                                // Without a digit match a warning is written, with the mark text
                                // built as Mark alone ("101"), Mark2 alone ("55"), both as "101
                                // (55)", or "отсутствует" when both are empty.
                                if (!tempDragMark)
                                {
                                    markValue = span["Mark"].IsEmpty() ? "" : span["Mark"].GetClearText();

                                    if (span["Mark2"].IsNotEmpty() && span["Mark"].IsEmpty())
                                    {
                                        markValue = markValue + span["Mark2"].GetClearText();
                                    }
                                    else if (span["Mark2"].IsNotEmpty())
                                    {
                                        markValue = markValue + " (" + span["Mark2"].GetClearText() + ")";
                                    }
                                    else if (span["Mark"].IsEmpty())
                                    {
                                        markValue = "отсутствует";
                                        
                                    }

                                    Logger.AddLogImportAsync("Не удалось сопоставить опору " + span["NumberPP"].GetClearText() + " с маркой " + markValue, ETypeImport.Span, updateToken: updateToken);
                                    tProgress.MessageLog.AddLog(0, "Не удалось сопоставить опору " + span["NumberPP"].GetClearText() + " с маркой " + markValue + ";", ETypeMessageUser.Warning);
                                    

                                    markValue = span["Mark"].GetClearText();
                                }

                                // Whichever branch ran, the lookup below uses the raw Mark text.
                                markValue = span["Mark"].GetClearText();

                                // Case-insensitive exact match on the mark's Value, limited to
                                // marks with no voltage class or with the line's class. When the
                                // line has no voltage class, the right side becomes the mark's own
                                // VoltageClassId, so marks of any class qualify.
                                var dragMark = dragmarks
                                        .FirstOrDefault(x => x.Value.ToUpper() == markValue.ToUpper()
                                                             && (x.VoltageClassId == null || x.VoltageClassId == (voltageClass != null ? voltageClass.Id : x.VoltageClassId)));

                                if (dragMark != null)
                                {
                                    // InsertMaterialSpanByMarkId builds a material entry from the
                                    // mark; a null result adds nothing, otherwise AddOrUpdate puts
                                    // the entry into the span's MaterialSpans.
                                    var matSupport = modelSpan.InsertMaterialSpanByMarkId(dragMark);

                                    if (matSupport != null)
                                    {
                                        modelSpan.MaterialSpans.AddOrUpdate(matSupport);
                                    }
                                }

                                // The second mark is looked up the same way. Its material is added
                                // only when the first mark was also found and the two are
                                // different drag marks, and it is then flagged IsMaterialBreeding.
                                markValue = span["Mark2"].GetClearText();
                                if (markValue.IsNotEmpty())
                                {
                                    var dragMark2 = dragmarks
                                            .FirstOrDefault(x => x.Value.ToUpper() == markValue.ToUpper()
                                                                 && (x.VoltageClassId == null || x.VoltageClassId == (voltageClass != null ? voltageClass.Id : x.VoltageClassId)));

                                    if (dragMark != null && dragMark2 !=null && dragMark.Id != dragMark2.Id)
                                    {
                                        var matSupport = modelSpan.InsertMaterialSpanByMarkId(dragMark2);

                                        if (matSupport != null)
                                        {
                                            matSupport.IsMaterialBreeding = true;
                                            modelSpan.MaterialSpans.AddOrUpdate(matSupport);
                                        }
                                    }
                                    else
                                    {
                                        // Any other outcome (first mark missing, second mark
                                        // missing, or both resolving to the same drag mark) only
                                        // warns, and only when the digit check also failed. Unlike
                                        // the first warning, an empty Mark here gives
                                        // "отсутствует" even when Mark2 is filled, e.g. Mark ""
                                        // with Mark2 "55".
                                        if (!tempDragMark)
                                        {
                                            markValue = span["Mark"].IsEmpty() ? "" : span["Mark"].GetClearText();

                                            if (span["Mark2"].IsNotEmpty() && span["Mark"].IsEmpty())
                                            {
                                                markValue = markValue + span["Mark2"].GetClearText();
                                            }
                                            else if (span["Mark2"].IsNotEmpty())
                                            {
                                                markValue = markValue + " (" + span["Mark2"].GetClearText() + ")";
                                            }

                                            if (span["Mark"].IsEmpty())
                                            {
                                                markValue = "отсутствует";

                                            }

                                            Logger.AddLogImportAsync("Не удалось сопоставить опору " + span["NumberPP"].GetClearText() + " с маркой " + markValue, ETypeImport.Span, updateToken: updateToken);
                                            tProgress.MessageLog.AddLog(0, "Не удалось сопоставить опору " + span["NumberPP"].GetClearText() + " с маркой " + markValue + ";", ETypeMessageUser.Warning);
                                          
                                        }
                                    }
                                }

                                // Дата ввода в эксплуатацию  / Дата изменения информации

                                var inserty = span["DateInstallation"].GetClearText();

                                int year;

                                // A whole-number DateInstallation is taken as a year and stored as
                                // 1 January of it, so "1998" gives 1998-01-01. A year outside 1 to
                                // 9999 makes the DateTime constructor throw, and the row catch
                                // counts it as an error.
                                if (!inserty.IsEmpty() && Int32.TryParse(inserty, out year))
                                {
                                 modelSpan.Inserty = new DateTime(year, 1, 1);
                                }
                                else
                                {
                                    // Otherwise the DateTime cell is parsed after commas become
                                    // dots; when ToDateTimeFormat returns null, the span's date is
                                    // left unset.
                                    var dates = span["DateTime"].GetClearText().Replace(",",".");

                                    var date = dates.ToDateTimeFormat("yyyy.MM.dd", "fff.sss");

                                    if (date != null)
                                    {
                                        modelSpan.DateTime = (DateTime)date;
                                    }
                                }

                                // New spans are attached to the context for insertion; the success
                                // is logged at once, although the row is written only by the later
                                // SaveChanges.
                                if (isAdd)
                                {
                                    db.Spans.Add(modelSpan);
                                    Logger.AddLogImportAsync("Опора ПП " + modelSpan.NumberPP + " успешно добавлена", ETypeImport.Span, updateToken: updateToken);
                                    countAdd++;
                                }
                                else
                                {
                                    // For a stored span, IsChange decides whether anything
                                    // differs; only then are the values copied onto the tracked
                                    // entity and the row counted as updated, otherwise it counts
                                    // as unchanged.
                                    if (modelSpan.IsChange(oldSpan))
                                    {
                                        oldSpan.Update(modelSpan);
                                        db.Spans.Update(oldSpan, opt: true);
                                        Logger.AddLogImportAsync("Опора ПП " + modelSpan.NumberPP + " успешно обновлена", ETypeImport.Span, updateToken: updateToken);
                                        countUpdate++;
                                    }
                                    else
                                    {
                                        Logger.AddLogImportAsync("Опора ПП " + modelSpan.NumberPP + " не изменилась", ETypeImport.Span, updateToken: updateToken);
                                        countNotUpdate++;
                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                // The failed row's sort number goes into unAddSpan so later rows
                                // with that number are skipped; if the failure came before the
                                // model was built, the value comes from the blank span created at
                                // the top of the iteration.
                                unAddSpan.Add(modelSpan.SortNumber);
                                Logger.AddLogImportAsync("Ошибка при импорте, опора ПП " + modelSpan.NumberPP + ", возникла ошибка: " + ex.Message + ";", ETypeImport.Span, updateToken: updateToken);
                                tProgress.MessageLog.AddLog(0, "Ошибка при импорте, опора ПП " + modelSpan.NumberPP + ", возникла ошибка: " + ex.Message + ";", ETypeMessageUser.Error);
                                countError++;
                            }

                            // Progress is reported after every row, but only when a progress sink
                            // was given.
                            if (progress != null)
                            {
                                // Integer percentage of rows with a verdict: 7 of 20 rows gives 7
                                // * 100 / 20 = 35. Once it reaches 100 the summary is filled in,
                                // so the last report carries the result.
                                tProgress.Progress = (countUpdate + countAdd + countError + countNotUpdate) * 100 / countImport;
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


                        // Covers the cases where the per-row reports never reached 100, such as an
                        // empty input or rows skipped through unAddSpan, so the caller always gets
                        // a final report.
                        if (tProgress.Progress != 100 && progress != null)
                        {
                            tProgress.Progress = 100;
                            tProgress.Result = "Импорт завершен. Добавлено записей в справочник: " + countAdd +
                                                    "; Отредактировано: " + countUpdate +
                                                    "; Не удалось обработать: " + countError +
                                                    "; Не изменились: " + countNotUpdate;
                            progress.Report(tProgress);
                        }


                        // The history row is found by updateToken, which is its key, and marked
                        // Warning when any row failed, otherwise True; this change is saved
                        // together with the spans.
                        var hImport = db.HistoryImports.FirstOrDefault(x => x.UpdateToken == updateToken);
                        if (hImport != null)
                        {
                            hImport.Result = countError > 0 ? EResultImport.Warning : EResultImport.True;
                        }

                        // All adds, updates and the history result are committed here in one call.
                        // If it throws, the progress may already show 100; the outer catch then
                        // flags the error and marks the history as Error.
                        db.SaveChanges();
                        return "Импорт опор завершен. Добавлено записей в справочник: " + countAdd +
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
                    Logger.AddLogImportAsync("При импорте произошла ошибка: " + ex.Message, ETypeImport.Span, EResultImport.Error, updateToken: updateToken);

                    // A fresh context is needed because the first one was disposed by its using
                    // block before control reached this catch.
                    using (var dbErr = new MVLContext())
                    {
                        var hImport = dbErr.HistoryImports.FirstOrDefault(x => x.UpdateToken == updateToken);
                        if (hImport != null)
                        {
                            hImport.Result = EResultImport.Error;
                        }
                        dbErr.SaveChanges();
                    }

                    // On failure the caller receives the exception message instead of the summary.
                    return ex.Message + "";
                }

            });
        }

        #endregion
    }
}
