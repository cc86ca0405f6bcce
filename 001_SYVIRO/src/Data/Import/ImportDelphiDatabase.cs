/*
 * Imports power-line spans into one stored line whose id is passed in, matching incoming spans to
 * existing ones by their two support numbers and either adding them or overwriting their fields.
 * Each span's wire is resolved against the wire reference list, and its barriers, relief points
 * and metering conditions are merged into the matching stored children or added as new rows.
 * Counts of added, edited and failed spans feed the progress reports and the returned summary. All
 * changes go through one context and are saved once at the end; on an exception the import history
 * entry for the update token is marked as failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYVIRO.Models;
using Microsoft.AspNetCore.Mvc.Rendering;
using DbCustomLogger.Models;
using GlobalLibrary;
using Microsoft.EntityFrameworkCore;
using SYVIRO.Models.BussinessModels;
using SYVIRO.Models.Enums;
using MvlHelper;
using ObjectExtension = GlobalLibrary.ObjectExtension;

namespace SYVIRO.Data.Import
{
	static partial class Import
	{
		/// <summary>
		/// Runs the whole import on a worker thread and returns the summary text, or the exception
		/// message on failure; tProgress is mutated and re-reported through progress only when
		/// progress is not null.
		/// </summary>
		public static async Task<string> ParseLines(IList<Line> lines, Guid lineId, Guid updateToken, TaskProgress tProgress,
			IProgress<TaskProgress> progress)
		{
			return await Task.Run(() =>
			{
				try
				{
					using (MVLContext context = new MVLContext())
					{
						// Loads reference tables without tracking into static members of the
						// partial class; of these, only Wires is read in this method.
						TypeBarriers = context.TypeBarriers.AsNoTracking().ToList();
						TypeTerrains = context.TypeTerrains.AsNoTracking().ToList();
						TypeAirs = context.TypeAirPolutions.AsNoTracking().ToList();
						Wires = context.Wires.AsNoTracking().ToList();

						var addedN = 0;
						var editedN = 0;
						var errorN = 0;
						var notChangedN = 0;
						// Total span count across all input lines, used as the denominator for the
						// percentage; when it is zero the inner loop never runs, so no division
						// happens.
						var counAllSpans = lines.Sum(x => x.Spans.Count);
						foreach (var line in lines)
						{
							// Always looks up the stored line by the lineId parameter, not by the
							// input line, so every input line's spans are merged into that one
							// line, with its spans and their barriers, reliefs, meterings and
							// metering points loaded.
							var existLine = context.Lines.Include(x => x.Spans).ThenInclude(x => x.Barriers)
								.Include(x => x.Spans).ThenInclude(x => x.Reliefs).Include(x => x.Spans).ThenInclude(x => x.MeteringConditions)
								.ThenInclude(x => x.PointBuildingSpans).FirstOrDefault(x => x.Id == lineId);
							if (existLine == null)
							{
								Logger.AddLogImportAsync(messageText: "Не задана линия для пролетов",
									typeImport: ETypeImport.Spans,
									resultImport: EResultImport.Error, updateToken: updateToken);
								tProgress.MessageLog.AddLog(
									message: $"Не задана линия для пролетов;",
									type: ETypeMessageUser.Error);
								// A missing target line fails all spans of this input line at
								// once.
								errorN += line.Spans.Count;
								continue;
							}

							foreach (var span in line.Spans)
							{
								if (progress != null)
								{
									// Integer percentage of spans handled so far, taken before the
									// current span is processed; for example, 3 handled of 8 gives
									// 300 / 8 = 37.
									tProgress.Progress = ((addedN + editedN + errorN + notChangedN) * 100) / counAllSpans;
									if (tProgress.Progress >= 100)
									{
										tProgress.Result =
											$"Импорт завершен. Добавлено записей в справочник: {addedN}; Отредактировано: {editedN}; Не удалось обработать: {errorN}; Не изменились: {notChangedN}";
									}

									progress.Report(tProgress);
								}

								span.LineId = lineId;

								// Both support numbers are the key used to find an existing span,
								// so a span lacking either cannot be matched and is counted as an
								// error.
								if (span.NumberSupport1.IsEmpty() || span.NumberSupport2.IsEmpty())
								{
									Logger.AddLogImportAsync(messageText: "Не удалось импортировать пролет, не заданы номера опор",
										typeImport: ETypeImport.Spans,
										resultImport: EResultImport.Error, updateToken: updateToken);
									tProgress.MessageLog.AddLog(
										message: $"Не удалось импортировать пролет, не заданы номера опор",
										type: ETypeMessageUser.Error);
									errorN++;
									continue;
								}

								var wire = span.Wire;
								if (wire == null)
								{
									Logger.AddLogImportAsync(messageText: $"Не удалось импортировать пролет {span.GetName()}, не указан провод",
										typeImport: ETypeImport.Spans,
										resultImport: EResultImport.Error, updateToken: updateToken);
									tProgress.MessageLog.AddLog(
										message: $"Не удалось импортировать пролет {span.GetName()}, не указан провод;",
										type: ETypeMessageUser.Error);
									errorN++;
									continue;
								}

								// Wires are matched by name, ignoring case, against brand,
								// aluminium and steel sections joined as "brand al/steel", e.g.
								// brand AC with 70 and 11 gives "AC 70/11".
								var findedWire = Wires.FirstOrDefault(x => x.Name.ToUpper() == (wire.TypeWire.Brand + " " + wire.SquareAluminium + "/" + wire.SquareSteel).ToUpper());
								if (findedWire == null)
								{
									Logger.AddLogImportAsync(messageText: $"Не удалось импортировать пролет {span.GetName()}, не найден провод {wire.TypeWire.Brand} {wire.SquareAluminium}/{wire.SquareSteel}",
										typeImport: ETypeImport.Spans,
										resultImport: EResultImport.Error, updateToken: updateToken);
									tProgress.MessageLog.AddLog(
										message: $"Не удалось импортировать пролет {span.GetName()}, не найден провод {wire.TypeWire.Brand} {wire.SquareAluminium}/{wire.SquareSteel}{span.GetName()};",
										type: ETypeMessageUser.Error);
									errorN++;
									continue;
								}

								// Drops the incoming wire object and keeps only the key of the
								// found wire, so adding the span does not also add the imported
								// wire.
								span.Wire = null;
								span.WireId = findedWire.Id;
								// Existing span match ignores case on both support numbers; a new
								// span gets a fresh id here so its children below can point to it.
								var existSpan = existLine.Spans.FirstOrDefault(x =>
									x.NumberSupport1.ToUpper() == span.NumberSupport1.ToUpper() && x.NumberSupport2.ToUpper() == span.NumberSupport2.ToUpper());
								if (existSpan.IsNull())
									span.Id = Guid.NewGuid();
								// When the span is new, its children are only given SpanId and are
								// saved through the span's own collections when the span is added;
								// when it exists, new children are added to the context
								// explicitly.
								foreach (var bar in span.Barriers)
								{
									// Barriers without a type are skipped with a warning and do
									// not count towards errorN.
									if (bar.TypeBarrierId.IsEmpty())
									{
										Logger.AddLogImportAsync(messageText: $"Не удалось импортировать препятствие для пролета {span.GetName()}, не указан тип препятствия",
											typeImport: ETypeImport.Spans,
											resultImport: EResultImport.Warning, updateToken: updateToken);
										tProgress.MessageLog.AddLog(
											message: $"Не удалось импортировать препятствие для пролета {span.GetName()}, не указан тип препятствия;",
											type: ETypeMessageUser.Warning);
										continue;
									}

									// Existing barriers are matched by exact distance along the
									// span, and only type and heights are overwritten.
									var barrier = existSpan == null
										? null
										: existSpan.Barriers.FirstOrDefault(x => x.DistanceBarrier == bar.DistanceBarrier);
									if (barrier.IsNotNull())
									{
										barrier.TypeBarrierId = bar.TypeBarrierId;
										barrier.WireToBarrierHeight = bar.WireToBarrierHeight;
										barrier.TotalHeight = bar.TotalHeight;
									}
									else
									{
										bar.Id = Guid.NewGuid();
										bar.SpanId = existSpan?.Id ?? span.Id;
										if (existSpan != null) context.Barriers.Add(bar);
									}
								}

								foreach (var r in span.Reliefs)
								{
									// Relief points are matched by exact distance, and only the
									// height is updated.
									var relief =
										existSpan == null ? null : existSpan.Reliefs.FirstOrDefault(x => x.Distance == r.Distance);
									if (relief.IsNotNull())
									{
										relief.Height = r.Height;
									}
									else
									{
										r.Id = Guid.NewGuid();
										r.SpanId = existSpan?.Id ?? span.Id;
										if (existSpan != null) context.Reliefs.Add(r);
									}
								}

								foreach (var m in span.MeteringConditions)
								{
									// A metering without points is skipped and counted in errorN,
									// in addition to the span's own count.
									if (m.PointBuildingSpans.Count == 0)
									{
										Logger.AddLogImportAsync(
											messageText:
											$"Не удалось импортировать данные, полученные при замере для пролета {span.GetName()}, не заданы точки замера даты замера {m.DateMetering}",
											typeImport: ETypeImport.Spans,
											resultImport: EResultImport.Warning, updateToken: updateToken);
										tProgress.MessageLog.AddLog(
											message:
											$"Не удалось импортировать данные, полученные при замере для пролета {span.GetName()}, не заданы точки замера даты замера {m.DateMetering}",
											type: ETypeMessageUser.Warning);
										errorN++;
										continue;
									}

									// Existing meterings are matched by calendar date only, so two
									// meterings on the same day map to one record.
									var metering =
										existSpan == null
											? null
											: existSpan.MeteringConditions.FirstOrDefault(x => x.DateMetering.Date == m.DateMetering.Date);
									// A single point is placed at mid-span, rounded to two
									// decimals; e.g. LengthSpan 125.5 gives a Distance of 62.75.
									if (m.PointBuildingSpans.Count == 1)
									{
										var point = m.PointBuildingSpans.FirstOrDefault();
										point.Id = Guid.NewGuid();
										point.MeteringConditionsId = metering.IsNull() ? m.Id : metering.Id;
										point.Distance = (float)Math.Round(span.LengthSpan / 2, 2);
									}
									else
									{
										// With two or more points only the first two are kept.
										m.PointBuildingSpans = m.PointBuildingSpans.Take(2).ToList();
										foreach (var point in m.PointBuildingSpans)
										{
											point.Id = Guid.NewGuid();
											point.MeteringConditionsId = metering.IsNull() ? m.Id : metering.Id;
										}
									}

									if (metering == null)
									{
										m.Id = Guid.NewGuid();
										if (m.TypeAirPolutionId.IsEmpty())
										{
											// An empty air type defaults to the sunny type.
											m.TypeAirPolutionId = GuideHelper.TypeAir.Sunny;
										}

										m.SpanId = existSpan?.Id ?? span.Id;
										if (existSpan != null) context.MeteringConditions.Add(m);
									}
									else
									{
										// For an existing metering the measured values are
										// overwritten and its points are replaced outright rather
										// than merged.
										metering.Curent = m.Curent;
										metering.AirTemperature = m.AirTemperature;
										metering.TypeAirPolutionId = m.TypeAirPolutionId;
										metering.WindDirection = m.WindDirection;
										metering.WindSpeed = m.WindSpeed;
										context.PointBuildingSpan.RemoveRange(metering.PointBuildingSpans);
										context.PointBuildingSpan.AddRange(m.PointBuildingSpans);
									}
								}

								if (existSpan == null)
								{
									// New spans always get the plain PUE-7 wind terrain type.
									span.TypeTerrainForWindId = GuideHelper.TypeTerrainWind.Pue7.Plain;
									context.Spans.Add(span);
									Logger.AddLogImportAsync(messageText: $"Пролет {span.GetName()} успешно импортирован",
										typeImport: ETypeImport.Lines,
										resultImport: EResultImport.Success, updateToken: updateToken);
									addedN++;
								}
								else
								{
									existSpan.OrientationSpan = span.OrientationSpan;
									existSpan.LengthSpan = span.LengthSpan;
									existSpan.CountWire = span.CountWire;
									existSpan.Altitude1 = span.Altitude1;
									existSpan.Altitude2 = span.Altitude2;
									existSpan.GeographicLatitude = span.GeographicLatitude;
									existSpan.IndexAreaDownWind = span.IndexAreaDownWind;
									existSpan.IndexAreaIce = span.IndexAreaIce;
									existSpan.TypeTerrainId = span.TypeTerrainId;
									existSpan.WireId = span.WireId;
									Logger.AddLogImportAsync(messageText: $"Пролет {span.GetName()} успешно обновлен",
										typeImport: ETypeImport.Lines,
										resultImport: EResultImport.Success, updateToken: updateToken);
									editedN++;
								}
							}
						}

						// Forces a final 100% report after the loop.
						if (progress != null)
						{
							tProgress.Progress = 100;
							tProgress.Result = $"Импорт завершен. Добавлено записей в справочник: {addedN}; Отредактировано: {editedN}; Не удалось обработать: {errorN}; Не изменились: {notChangedN}";
							progress.Report(tProgress);
						}

						// Single save for all lines and spans; if it throws, the catch below
						// reports the error and nothing from this context is stored.
						context.SaveChanges();
						return $"Импорт линий завершен. Добавлено записей в справочник: {addedN}; Отредактировано: {editedN}; Не удалось обработать: {errorN}; Не изменились: {notChangedN}";
					}
				}
				catch (Exception ex)
				{
					if (progress != null)
					{
						tProgress.IsError = true;
						tProgress.Result = $"При импорте произошла ошибка: {ex.Message}";
						tProgress.MessageLog.AddLog(
							message: ex.Message,
							type: ETypeMessageUser.Error);
						progress.Report(tProgress);
					}

					Logger.AddLogImportAsync(messageText: $"При импорте произошла ошибка: {ex.Message}",
						typeImport: ETypeImport.Lines,
						resultImport: EResultImport.Error, updateToken: updateToken);
					// Uses a new context to mark the history entry for this update token as
					// failed, and saves even when no entry is found.
					using (var context = new MVLContext())
					{
						var importHistory = context.HistoryImports.FirstOrDefault(x => x.UpdateToken == updateToken);
						if (importHistory != null)
							importHistory.Result = EResultImport.Error;
						context.SaveChanges();
					}

					return ex.Message ?? "";
				}
			});
		}
	}
}
