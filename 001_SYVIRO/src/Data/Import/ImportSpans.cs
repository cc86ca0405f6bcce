/*
 * Imports span rows for one line into the database on a background thread. Rows are grouped by
 * span and phase. The first row of each group builds a new Span, and every row in the group adds
 * reliefs and barriers to it. The new span is then added outright or merged into the existing span
 * with the same support numbers and phase. Counters for added, edited, failed and unchanged spans
 * feed the progress reports and the returned summary, and all tracked changes, together with the
 * import history result, go to the database in one SaveChanges at the end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using GlobalLibrary;
using Microsoft.EntityFrameworkCore;
using SYVIRO.Data;
using SYVIRO.Models;
using SYVIRO.Models.BussinessModels;
using SYVIRO.Models.CustomException;
using SYVIRO.Models.Enums;
using SYVIRO.Services;
using DbCustomLogger.Models;
using Microsoft.SqlServer.Server;

namespace SYVIRO.Data.Import
{
    /// <summary>
    /// Загрузка данных из файла в БД
    /// </summary>
    internal static partial class Import
    {
        /// <summary>
        /// Запуск процесса импорта пролетов линии
        /// </summary>
        public static async Task<string> StartImportAsync
        (
            IList<SqlDataRecord> spans,
            Guid lineId,
            Guid updateToken,
            TaskProgress tProgress,
            IProgress<TaskProgress> progress,
            ESpanImport typeImport
        )
        {
            // Task.Run keeps the synchronous EF Core work off the caller's thread; the task
            // returns a summary or error text instead of throwing, because every exception is
            // caught either per span or by the outer catch.
            return await Task.Run(() =>
            {
                try
                {
                    // One context serves the whole import, so span changes tracked here reach the
                    // database only at the final SaveChanges; an exception before that discards
                    // them.
                    using (MVLContext db = new MVLContext())
                    {
                        var countAdded = 0;
                        var countEdit = 0;
                        var countError = 0;
                        var countNoChanges = 0;
                        // Spans are eager-loaded with reliefs, barriers and metering conditions
                        // (with their points), and the query is tracked, so edits made to an
                        // existing span below are saved.
                        var line = db.Lines
                            .Include(x => x.Spans).ThenInclude(x => x.Reliefs)
                            .Include(x => x.Spans).ThenInclude(x => x.Barriers)
                            .Include(x => x.Spans).ThenInclude(x => x.MeteringConditions).ThenInclude(x => x.PointBuildingSpans)
                            .FirstOrDefault(x => x.Id == lineId);
                        
                        // An unknown line id ends the import before any span is read; nothing is
                        // saved and the history entry is not touched.
                        if (line == null)
                        {
                            if (progress != null)
                            {
                                tProgress.IsError = true;
                                tProgress.Result = "При импорте произошла ошибка: не задана линия";
                                tProgress.MessageLog.AddLog(0, "Не задана линия");

                                progress.Report(tProgress);
                            }
                            return "Не задана линия";
                        }
                        
                        // Reference tables are read without tracking into static members before
                        // the loop, so they hold this import's data while the spans are built.
                        TypeBarriers = db.TypeBarriers.AsNoTracking().ToList();
                        TypeTerrains = db.TypeTerrains.AsNoTracking().ToList();
                        TypeAirs = db.TypeAirPolutions.AsNoTracking().ToList();
                        Wires = db.Wires.AsNoTracking().ToList();
                        

                        var slen = spans.Count();
                        // Rows are grouped by the concatenated span and phase text, for example
                        // Span "12-13" and Phase "A" give key "12-13A"; a null column contributes
                        // an empty string.
                        var list = spans.GroupBy(x => x["Span"]?.ToString() + x["Phase"]?.ToString()).Select(x => new
                            {
                                x.Key,
                                Items = x.ToList(),
                                Count = x.Count()
                            })
                            .ToList();
                        // slen is reset to the number of groups rather than rows, so the progress
                        // percentage counts spans.
                        slen = list.Count;
                        var countLine = db.Lines.Count();
                        foreach (var span in list)
                        {
                            try
                            {
                                // A key that is empty because both columns are missing or blank
                                // counts as an error, and the group is skipped.
                                if (span.Key.IsEmpty())
                                {
                                    tProgress.MessageLog.AddLog(0, "Для пролета не указаны номера опор;");
                                    countError++;
                                    continue;
                                }

                                if (span.Items.Count == 0)
                                {
                                    Logger.AddLogImportAsync("Не удалось импортировать " + span.Key + " отсутствуют данные", ETypeImport.Импорт_пролетов, EResultImport.Ошибка, updateToken);
                                    tProgress.MessageLog.AddLog(0, "Для пролета " + span.Key + " отсутствуют данные;");
                                    countError++;
                                    continue;
                                }

                                // All rows of a group share one key, so the span id and phase are
                                // taken from the first row only.
                                var fitem = span.Items[0];

                                var id = fitem["Span"].GetStringValue();
                                var number1 = "";
                                var number2 = "";
                                var phase = fitem["Phase"].GetStringValue() ?? "";
                                // number1 and number2 are filled by reference from the span id;
                                // together with the phase they identify an existing span.
                                GetSupportNumber(id, updateToken, ref number1, ref number2);

                                Span oldSpan = null;
                                if (line.Spans.Count > 0)
                                {
                                    // An existing span must match both support numbers and the
                                    // phase, with null numbers compared as empty strings.
                                    oldSpan = line.Spans.FirstOrDefault(x => x.NumberSupport1 == (number1 ?? "") && x.NumberSupport2 == (number2 ?? "") && x.Phase == phase);
                                }

                                Span newSpan = null;
                                foreach (var item in span.Items)
                                {
                                    // Only the first row creates the span, with oldSpan passed in;
                                    // later rows of the group add only reliefs and barriers to it.
                                    if (newSpan == null)
                                    {
                                        newSpan = CreateSpan
                                        (
                                            item,
                                            lineId,
                                            updateToken,
                                            typeImport,
                                            number1,
                                            number2,
                                            tProgress,
                                            oldSpan
                                        );
                                    }

                                    //новый рельеф
                                    ImportReliefSpan
                                    (
                                        item,
                                        newSpan,
                                        oldSpan
                                    );

                                    // The barrier type is upper-cased; a row without one
                                    // contributes only relief data.
                                    var barrier = item["TypeBarrier"].GetClearText()?.ToUpper();
                                    if (!barrier.IsEmpty())
                                    {
                                        //новое препятствие
                                        var nbarrier = ImportBarrierSpan(item, barrier, updateToken, newSpan, oldSpan);
                                        if (nbarrier.IsNotNull())
                                        {
                                            newSpan.Barriers.Add(nbarrier);
                                        }
                                    }

                                }

                                // A span with no match is added with its child collections and
                                // counted as added.
                                if (oldSpan == null)
                                {
                                    db.Spans.Add(newSpan);
                                    Logger.AddLogImportAsync("Импортирован пролет " + span.Key, ETypeImport.Импорт_пролетов, EResultImport.Успешно, updateToken);
                                    countAdded++;
                                }
                                else
                                {
                                    // For an existing span, the new object is not attached to the
                                    // context; its Id is copied, and its data is merged into the
                                    // tracked oldSpan so that EF issues updates instead of
                                    // inserts.
                                    newSpan.Id = oldSpan.Id;
                                    // Only the first metering condition of the new span is
                                    // considered, and it is looked up by Id among the old ones; no
                                    // match counts as a change.
                                    var newMeter = newSpan.MeteringConditions.FirstOrDefault();

                                    var editMeter = oldSpan.MeteringConditions.FirstOrDefault(x => x.Id == newMeter.Id);
                                    var isChangeMeter = editMeter.IsNull() || editMeter.IsChange(newMeter);
                                    var isChangeBarrier = false;
                                    var isChangeRelief = false;

                                    // The old barriers are iterated over a copy because Remove
                                    // changes the collection. Barriers whose ids match are updated
                                    // in place when they differ, and those missing from the import
                                    // are removed.
                                    foreach (var oldBarrier in oldSpan.Barriers.ToList())
                                    {
                                        if (newSpan.Barriers.Any(x => x.Id == oldBarrier.Id))
                                        {
                                            var nbarrier = newSpan.Barriers.FirstOrDefault(x => x.Id == oldBarrier.Id);
                                            if (oldBarrier.IsChange(nbarrier))
                                            {
                                                oldBarrier.Update(nbarrier);
                                                isChangeBarrier = true;
                                            }
                                        }
                                        else
                                        {
                                            oldSpan.Barriers.Remove(oldBarrier);
                                            isChangeBarrier = true;
                                        }

                                    }

                                    // Barriers present only in the import are added to the
                                    // existing span.
                                    foreach (var item in newSpan.Barriers)
                                    {
                                        if (!oldSpan.Barriers.Any(x => x.Id == item.Id))
                                        {
                                            oldSpan.Barriers.Add(item);
                                            isChangeBarrier = true;
                                        }
                                    }

                                    // Reliefs are compared by Id in both directions only; any
                                    // difference replaces the whole collection, and reliefs with
                                    // the same ids are not compared field by field.
                                    foreach (var item in oldSpan.Reliefs)
                                    {
                                        if (!newSpan.Reliefs.Any(x => x.Id == item.Id))
                                        {
                                            isChangeRelief = true;
                                        }
                                    }

                                    foreach (var item in newSpan.Reliefs)
                                    {
                                        if (!oldSpan.Reliefs.Any(x => x.Id == item.Id))
                                        {
                                            isChangeRelief = true;
                                        }
                                    }

                                    if (isChangeRelief)
                                    {
                                        oldSpan.Reliefs = newSpan.Reliefs;
                                    }

                                    // The span is updated and counted as edited when its own
                                    // fields, the metering condition, the barriers or the reliefs
                                    // changed; otherwise it counts as unchanged.
                                    if (oldSpan.IsChange(newSpan) || isChangeMeter || isChangeBarrier || isChangeRelief)
                                    {
                                        oldSpan.Update(newSpan);
                                        // With no matching metering condition, every existing one
                                        // is set Using = false and the new one is appended, so
                                        // older conditions stay stored but only the newest is in
                                        // use.
                                        if (editMeter.IsNull())
                                        {
                                            foreach (var meteringCondition in oldSpan.MeteringConditions)
                                            {
                                                meteringCondition.Using = false;
                                            }

                                            oldSpan.MeteringConditions.Add(newMeter);
                                        }
                                        else
                                        {
                                            editMeter.Update(newMeter);
                                        }

                                        Logger.AddLogImportAsync("Обновлен пролет " + span.Key, ETypeImport.Импорт_пролетов, EResultImport.Успешно, updateToken);
                                        countEdit++;
                                    }
                                    else
                                    {
                                        Logger.AddLogImportAsync("Пролет не изменился " + span.Key, ETypeImport.Импорт_пролетов, EResultImport.Успешно, updateToken);
                                        countNoChanges++;
                                    }
                                }

                                newSpan = null;

                                if (progress != null)
                                {
                                    // Integer percentage of groups processed so far, for example 3
                                    // finished of 12 groups gives 300 / 12 = 25.
                                    tProgress.Progress = ((countEdit + countAdded + countError + countNoChanges) * 100) /
                                                         slen;
                                    progress.Report(tProgress);
                                }
                            }
                            catch (InvalidImportException ex)
                            {
                                // An InvalidImportException affects only the current span: it is
                                // logged, counted as an error, and the loop goes on, while any
                                // other exception aborts the whole import through the outer catch.
                                tProgress.MessageLog.AddLog(0, ex.Message);
                                countError++;
                                continue;
                            }
                        }

                        if (progress != null)
                        {
                            // After the loop, progress is forced to 100 and the summary with all
                            // four counters is reported.
                            tProgress.Progress = 100;
                            tProgress.Result = "Импорт завершен. Добавлено записей в справочник: " + countAdded +
                                               "; Отредактировано: " + countEdit + "; Не удалось обработать: " +
                                               countError + "; Не изменились: " + countNoChanges;
                            progress.Report(tProgress);
                        }

                        // The history entry is matched by updateToken; any failed span marks it as
                        // imported with errors, otherwise as successful.
                        var importHistory = db.HistoryImports.FirstOrDefault(x => x.UpdateToken == updateToken);
                        if (importHistory != null)
                        {
                            importHistory.Result = countError > 0 ? EResultImport.Импорт_с_ошибкой : EResultImport.Успешно;
                        }

                        // This single call commits the added spans, the merged edits and the
                        // history result together.
                        db.SaveChanges();                        

                        return
                            $"Импорт линий завершен. Добавлено записей в справочник: {countAdded}; Отредактировано: {countEdit}; Не удалось обработать: {countError}; Не изменились: {countNoChanges}";
                    }
                }
                catch (Exception e)
                {
                    // An unexpected exception is reported through progress when a reporter is
                    // given and is also written to the import log.
                    if (progress != null)
                    {
                        tProgress.IsError = true;
                        tProgress.Result = "При импорте произошла ошибка: " + e.Message;
                        tProgress.MessageLog.AddLog(0, e.Message);

                        progress.Report(tProgress);
                    }

                    Logger.AddLogImportAsync("При импорте произошла ошибка: " + e.Message, ETypeImport.Импорт_пролетов, EResultImport.Ошибка, updateToken);

                    // A fresh context is used to mark the history entry as failed, since the first
                    // context may hold pending changes that would be saved along with it.
                    using (MVLContext ctx = new MVLContext())
                    {
                        var importHistory = ctx.HistoryImports.FirstOrDefault(x => x.UpdateToken == updateToken);

                        if(importHistory != null)
                        {
                            importHistory.Result = EResultImport.Ошибка;
                        }

                        ctx.SaveChanges();
                    }

                    // The exception message becomes the task result, so callers receive text
                    // rather than an exception.
                    return e.Message ?? "";
                }
            });
        }
    }
}
