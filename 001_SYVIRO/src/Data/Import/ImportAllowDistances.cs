/*
 * Imports rows of allowable overhead-line clearances into either the barrier or the ground
 * clearance table, one record per row and voltage class. ImportAllowDistance first decides a row's
 * kind. It does this either from the span and support patterns or by matching the row's text
 * against barrier and terrain type names. It then resolves each voltage class and updates a
 * matching existing record or queues a new one. Existing records are loaded into lists that also
 * receive each row's new records. Counters drive progress reports, the import history result and
 * the returned summary. All changes are committed by one SaveChanges at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DbCustomLogger.Models;
using GlobalLibrary;
using Microsoft.EntityFrameworkCore;
using SYVIRO.Models;
using SYVIRO.Models.BussinessModels;
using SYVIRO.Models.Enums;
using ImportModel = SYVIRO.Models.BussinessModels.Import;

namespace SYVIRO.Data.Import
{
	internal static partial class Import
	{
		/// <summary>
		/// Импорт справочника габаритов
		/// </summary>
		internal static string ImportAllowDistance(IList<ImportModel.AllowDistanceRow> distances, Guid updateToken, TaskProgress tProgress, IProgress<TaskProgress> progress, bool isAddVoltageClass)
		{
			// Any exception jumps to the catch block. Nothing from this context is committed,
			// because SaveChanges runs only after the loop.
			try
			{
				using (var db = new MVLContext())
				{
					// These four counters feed the progress percentage, the final summary and the
					// history result.
					var addCount = 0;
					var editCount = 0;
					var errorCount = 0;
					var notChange = 0;

					// Both tables are loaded into memory with their type navigation, so
					// per-voltage matching below runs on lists rather than on the database.
					var allowGrs = db.AllowableDistanceGrounds.Include(x => x.TypeTerrain).ToList();
					var allowBars = db.AllowableDistanceBarriers.Include(x => x.TypeBarrier).ToList();
					// These stay queries without change tracking, so each FirstOrDefault on them
					// below sends a separate query to the database.
					var typeBarriers = db.TypeBarriers.AsNoTracking();
					var typeTerrains = db.TypeTerrains.AsNoTracking();
					var voltageClasses = db.VoltageClasses.AsNoTracking();
					int index = 0;
					// The progress denominator is the total number of voltage entries across all
					// rows, not the number of rows.
					var count = distances.Sum(x => x.Voltages.Count());

					foreach (var m in distances)
					{
						string type = null;
						index++;
						var text = m.TypeText;
						// A row with empty type text is skipped as one error, even though its
						// voltages were counted in the denominator.
						if (text.IsEmpty())
						{
							Logger.AddLogImportAsync($"Ошибка при импорте строки {index}, не заполнена колонка Характеристика места прохождения ВЛ или пересечения " , ETypeImport.AllowDistance, EResultImport.Error, updateToken);
							tProgress.MessageLog.AddLog(0, $"Ошибка при импорте строки {index}, не заполнена колонка Характеристика места прохождения ВЛ или пересечения ",ETypeMessageUser.Error);
							errorCount++;
							continue;
						}
						AllowableDistanceBarrier allowB = null;
						AllowableDistanceGround allowGr = null;
						// A match whose first group is non-empty makes the row a barrier of the
						// VoltageLine110 type with the parsed span. The support pattern below can
						// add SupportLength to the same object; if only that pattern matches,
						// SpanLength stays null.
						if (_findSpanLength.IsMatch(m.TypeText))
						{
							Match ms = _findSpanLength.Match(m.TypeText);
							if (ms.Groups.Count > 1 && ms.Groups[1].Value.IsNotEmpty())
							{
								if (allowB.IsNull())
								{
									allowB = new AllowableDistanceBarrier();
									allowB.TypeBarrierId = MvlHelper.GuideHelper.TypeBarrier.VoltageLine110;
								}

								allowB.SpanLength = ms.Groups[1].Value.ToDouble();
								type = "bar";
							}
						}
						if (_findSupportLength.IsMatch(m.TypeText))
						{
							Match ms = _findSupportLength.Match(m.TypeText);
							if (ms.Groups.Count > 1 && ms.Groups[1].Value.IsNotEmpty())
							{
								if (allowB.IsNull())
								{
									allowB = new AllowableDistanceBarrier();
									allowB.TypeBarrierId = MvlHelper.GuideHelper.TypeBarrier.VoltageLine110;
									allowB.SpanLength = null;
								}

								allowB.SupportLength = ms.Groups[1].Value.ToDouble();
								type = "bar";
							}
						}
						// Only the text before the first dot is used for name matching, e.g. "A.
						// B" becomes "A".
						text = m.TypeText.Split('.')[0];
						// Name lookup runs only when neither pattern produced a barrier.
						if (allowB == null && allowGr == null)
						{
							// Matching is case-insensitive containment in either direction.
							// Barrier types are tried before terrain types, so text matching both
							// becomes a barrier.
							TypeBarrier barrier = typeBarriers.FirstOrDefault(x => x.Name.ToUpper().Contains(text.ToUpper()) || text.ToUpper().Contains(x.Name.ToUpper()));
							if (barrier.IsNull())
							{
								// The terrain lookup first accepts names containing the text, then
								// widens to names that the text contains.
								var types = typeTerrains.FirstOrDefault(x => x.Name.ToUpper().Contains(text.ToUpper()) || x.Name.ToUpper() == text.ToUpper());
								if (types.IsNull())
								{
									types = typeTerrains.FirstOrDefault(x => x.Name.ToUpper().Contains(text.ToUpper()) || text.ToUpper().Contains(x.Name.ToUpper()));
								}

								if (types != null)
								{
									type = "ter";
									allowGr = new AllowableDistanceGround()
									{
										TypeTerrainId = types.Id
									};
								}
								else
								{
									// When neither lookup finds a type, the whole row is counted
									// as one error and its voltages are skipped.
									Logger.AddLogImportAsync(
										$"Ошибка при импорте габарита {m.TypeText}, не удалось определить тип габарита. Не найдено соответствия в справочниках по типу местности и типу препятствий.",
										ETypeImport.AllowDistance, EResultImport.Error, updateToken);

									tProgress.MessageLog.AddLog(0,
										$"Ошибка при импорте габарита {m.TypeText}, не удалось определить тип габарита( до земли или до препятствия);",
										ETypeMessageUser.Error);
									errorCount++;
									continue;
								}
							}
							else
							{
								type = "bar";
								allowB = new AllowableDistanceBarrier()
								{
									TypeBarrierId = barrier.Id
								};
							}
						}

						// Only the list for the resolved kind is created; the other stays null.
						IList<AllowableDistanceGround> addGroundList = null;
						IList<AllowableDistanceBarrier> addBarrierList = null;
						if (type == "bar")
						{
							addBarrierList = new List<AllowableDistanceBarrier>();
						}
						else if (type == "ter")
						{
							addGroundList = new List<AllowableDistanceGround>();
						}
						foreach (var voltage in m.Voltages)
						{
							// A dash, a horizontal bar or an empty value clears the height and is
							// logged as a notice. A null height then matches only existing records
							// without a height.
							if (voltage.Height == "-" || voltage.Height == "―" ||
							    voltage.Height.IsEmpty())
							{
								Logger.AddLogImportAsync(
									$"Для габарита {m.TypeText}, класса напряжения {voltage.Voltage} не указан параметр высоты, он будет указан, как не учитывающийся",
									ETypeImport.AllowDistance, EResultImport.Trans, updateToken);
								tProgress.MessageLog.AddLog(0,
									$"Для габарита {m.TypeText}, класса напряжения {voltage.Voltage} не указан параметр высоты, он будет указан, как не учитывающийся;",
									ETypeMessageUser.Trans);
								voltage.Height = null;
							}

							// The name comparison ignores case, and appending "" lets a null class
							// name compare as an empty string.
							var voltCl =
								voltageClasses.FirstOrDefault(
									x => (x.Name + "").ToUpper() == voltage.Voltage.ToUpper());

							// When isAddVoltageClass is set, a missing class is passed to
							// ImportVoltageClass using the same context.
							if (voltCl == null & isAddVoltageClass)
							{
								voltCl = ImportVoltageClass(voltage.Voltage, isAddVoltageClass, updateToken, db);
							}

							// An unresolved class skips only this voltage and counts one error.
							if (voltCl == null)
							{
								Logger.AddLogImportAsync($"Ошибка при импорте {m.TypeText}, не удалось связать с классом напряжения " +
								                         $"{voltage.Voltage}", ETypeImport.AllowDistance, EResultImport.Error, updateToken);
								tProgress.MessageLog.AddLog(0, $"Не удалось связать габарит {m.TypeText} с классом напряжения " +
								                               $"{voltage.Voltage};", ETypeMessageUser.Error);
								errorCount++;
								continue;
							}

							if (type == "bar")
							{
								// An existing barrier record matches when height (both null when
								// empty), span and support each differ by less than 0.01, and the
								// voltage class and barrier type are equal.
								var addAllowBarrier =
									allowBars.FirstOrDefault(
										x =>
											(voltage.Height.IsEmpty() ? x.Height == null : Math.Abs(x.Height.ToDouble() - voltage.Height.ToDouble()) < 0.01) &&
											Math.Abs(x.SpanLength.ToDouble() - allowB.SpanLength.ToDouble()) < 0.01 &&
											Math.Abs(x.SupportLength.ToDouble() - allowB.SupportLength.ToDouble()) < 0.01 &&
											x.VoltageClassId == voltCl.Id &&
											x.TypeBarrierId == allowB.TypeBarrierId);
								if (addAllowBarrier != null)
								{
									// On a detected change, the existing record's id, the height
									// and the class are copied into allowB and applied to the
									// tracked entity. In both branches the continue below stops a
									// duplicate insert.
									if (addAllowBarrier.IsChange(allowB, true))
									{
										allowB.Id = addAllowBarrier.Id;
										allowB.Height = voltage.Height.IsEmpty()
											? null
											: voltage.Height.ToDoubleNull();
										allowB.VoltageClassId = voltCl.Id;
										addAllowBarrier.Update(allowB);
										Logger.AddLogImportAsync(
											$"Допустимый габарит по препятствию {allowB?.TypeBarrier?.Name} успешно обновлен",
											ETypeImport.AllowDistance, EResultImport.Ok, updateToken);
										editCount++;
									}
									else
									{
										Logger.AddLogImportAsync(
											$"Допустимый габарит по препятствия {allowB?.TypeBarrier?.Name} не изменился",
											ETypeImport.AllowDistance, EResultImport.Ok, updateToken);
										notChange++;
									}
									continue;
								}

							}
							else if (type == "ter")
							{
								// Ground records match on height, voltage class, span difference
								// and terrain type.
								var addAllowBarrier =
									allowGrs.FirstOrDefault(
										x =>
											(voltage.Height == null ? x.Height == null : Math.Abs(x.Height.ToDouble() - voltage.Height.ToDouble()) < 0.01) &&
											x.VoltageClassId == voltCl.Id &&
											x.SpanLength.ToDouble() - allowGr.SpanLength.ToDouble() < 0.01 &&
											x.TypeTerrainId == allowGr.TypeTerrainId);
								if (addAllowBarrier != null)
								{
									if (addAllowBarrier.IsChange(allowGr, true))
									{
										allowGr.Id = addAllowBarrier.Id;
										allowGr.Height = voltage.Height.IsEmpty()
											? null
											: voltage.Height.ToDoubleNull();
										allowGr.VoltageClassId = voltCl.Id;
										addAllowBarrier.Update(allowGr);
										Logger.AddLogImportAsync(
											$"Допустимый габарит по местности {allowGr?.TypeTerrain?.Name} успешно обновлен",
											ETypeImport.AllowDistance, EResultImport.Ok, updateToken);
										editCount++;
									}
									else
									{
										Logger.AddLogImportAsync(
											$"Допустимый габарит по местности {allowGr?.TypeTerrain?.Name} не изменился",
											ETypeImport.AllowDistance, EResultImport.Ok, updateToken);
										notChange++;
									}
									continue;
								}
							}

							// Without a match, a new record with a fresh Guid is queued. Ground
							// records also get CurrentNorming set to Whole.
							if (type == "bar")
							{
								addBarrierList.Add(new AllowableDistanceBarrier()
								{
									Id = Guid.NewGuid(),
									Height = voltage.Height.IsEmpty()
											? null
											: voltage.Height.ToDoubleNull(),
									SpanLength = allowB.SpanLength,
									SupportLength = allowB.SupportLength,
									TypeBarrierId = allowB.TypeBarrierId,
									VoltageClassId = voltCl.Id
								});
							}
							else if (type == "ter")
							{
								addGroundList.Add(new AllowableDistanceGround()
								{
									Id = Guid.NewGuid(),
									Height = voltage.Height.IsEmpty()
											? null
											: voltage.Height.ToDoubleNull(),
									SpanLength = allowGr.SpanLength,
									SupportLength = allowGr.SupportLength,
									TypeTerrainId = allowGr.TypeTerrainId,
									VoltageClassId = voltCl.Id,
									CurrentNorming = EDistanceCurrentNorming.Whole
								});
							}
						}

						// New records are added to the context and to the in-memory list. A later
						// row with the same key is then updated instead of inserted a second time.
						if (type == "bar" && addBarrierList != null && addBarrierList.Count > 0)
						{
							db.AllowableDistanceBarriers.AddRange(addBarrierList);
							allowBars.AddRange(addBarrierList);
							addCount += addBarrierList.Count;
						}
						else if (type == "ter" && addGroundList != null && addGroundList.Count > 0)
						{
							db.AllowableDistanceGrounds.AddRange(addGroundList);
							allowGrs.AddRange(addGroundList);
							addCount += addGroundList.Count;
						}

						if (progress != null)
						{
							// Percentage of processed entries, e.g. 6 of 12 gives 50. Math.Max
							// avoids division by zero when no row has voltages.
							tProgress.Progress = (editCount + addCount + errorCount + notChange)*100/Math.Max(count, 1);
							if (tProgress.Progress >= 100)
							{
								tProgress.Result =
									$"Импорт завершен. Добавлено записей в справочник: {addCount}; Отредактировано: {editCount}; Не удалось обработать: {errorCount}; Не изменились: {notChange}";
							}
							progress.Report(tProgress);
						}
					}

					// Skipped rows count one error but several denominator entries, so the loop
					// may end below 100. This forces the final 100% report.
					if (tProgress.Progress != 100 && progress != null)
					{
						tProgress.Progress = 100;
						tProgress.Result =
							$"Импорт завершен. Добавлено записей в справочник: {addCount}; Отредактировано: {editCount}; Не удалось обработать: {errorCount}; Не изменились: {notChange}";
						progress.Report(tProgress);
					}

					// The history entry for this token becomes Warning when any error occurred,
					// otherwise Ok.
					var log = db.HistoryImports.FirstOrDefault(x => x.UpdateToken == updateToken);
					if (log != null)
					{
						log.Result = errorCount > 0 ? EResultImport.Warning : EResultImport.Ok;
					}

					// One call commits all additions, updates and the history result together.
					db.SaveChanges();
					return $"Импорт проводов завершен. Добавлено записей в справочник: {addCount}; Отредактировано: {editCount}; Не удалось обработать: {errorCount}; Не изменились: {notChange}";
				}
			}
			catch (Exception ex)
			{
				// Failure is reported to the progress receiver only when one was supplied; the log
				// entry below is always written.
				if (progress != null)
				{
					tProgress.IsError = true;
					tProgress.Result = $"При импорте произошла ошибка: {ex.Message}";
					tProgress.MessageLog.AddLog(0, ex.Message, ETypeMessageUser.Error);
					progress.Report(tProgress);
				}

				Logger.AddLogImportAsync($"При импорте произошла ошибка: {ex.Message}", ETypeImport.None, EResultImport.Error, updateToken);

				// A new context is opened because the first was disposed by its using block. Only
				// the Error result is saved, not the import's pending changes.
				using (var db = new MVLContext())
				{
					var log = db.HistoryImports.FirstOrDefault(x => x.UpdateToken == updateToken);
					if (log != null)
					{
						log.Result = EResultImport.Error;
					}
					db.SaveChanges();
				}

				// The exception message is returned in place of the summary string.
				return ex.Message ?? "";
			}
		}
	}
}
