/*
 * Serves grid data for allowable distance barrier records, and the two path properties give the
 * base update controller its edit dialog and page view. LoadRows loads barriers with their barrier
 * type and voltage class, filters them by one column, sorts them by the requested column and
 * direction, and returns one page with totals as JSON. Exceptions are logged and returned as the
 * base error result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using SYVIRO.Models;
using Microsoft.AspNetCore.Authorization;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Http;
using SYVIRO.Data.Utilities;
using Microsoft.Extensions.Caching.Memory;
using System.Net.Mail;
using GlobalLibrary;

namespace SYVIRO.Controllers
{
	public class AllowBarrierController : BaseUpdateController<AllowableDistanceBarrier>
	{

		protected override string _partialViewPath => "Shared/EditDialogs/_editAllowBarrierPartial";
		protected override string _viewPath => "~/Views/Reference/AllowBarrier.cshtml";

		public AllowBarrierController(MVLContext context, IViewRenderService service, IMemoryCache cache)
			: base(context, service, cache)
		{
		}

		public override ActionResult LoadRows(string sidx, string sord, int page, int rows, string searchText, bool isShowDeleted, string searchCol = null)
		{
			try
			{
				// The variable is typed as IEnumerable, so the later Where, OrderBy, Skip and Take
				// calls run as LINQ to Objects in memory. This is also what lets
				// EnumHelper.GetDescription run inside the projection.
				IEnumerable<AllowableDistanceBarrier> query = _db.AllowableDistanceBarriers
				                  .AsNoTracking()
				                  .Include(x => x.TypeBarrier)
				                  .Include(x => x.VoltageClass)
								  ;
				
				// Filtering applies only when both a column and text are given, and an unknown
				// column keeps all rows. Height matches as a case-insensitive substring of its
				// text, so "5" also matches 15, while the two reference columns compare ids parsed
				// from the text.
				if (searchCol.IsNotEmpty() && searchText.IsNotEmpty())
				{
					switch (searchCol)
					{
						case "height":
							query = query.Where(x => x.Height.ToString().ToLower().Contains(searchText.ToLower()));
							break;

						case "voltageClass":
							query = query.Where(x => x.VoltageClass.Id == searchText.ToGuid());
							break;

						case "typeBarrier":
							query = query.Where(x => x.TypeBarrier.Id == searchText.ToGuid());
							break;
					}
				}

				// Any sord other than "asc", in any letter case, sorts descending, and an unknown
				// sidx keeps the loaded order. Barrier types sort by SortNumber, not by name.
				if (sord.ToLower() == "asc")
				{
					switch (sidx)
					{
						case "height":
							query = query.OrderBy(x => x.Height);
							break;
						case "voltageClass":
							query = query.OrderBy(x => x.VoltageClass.Name);
							break;
						case "typeBarrier":
							query = query.OrderBy(x => x.TypeBarrier.SortNumber);
							break;
						case "supportLength":
							query = query.OrderBy(x => x.SupportLength);
							break;
						case "spanLength":
							query = query.OrderBy(x => x.SpanLength);
							break;
					}
				}
				else
				{
					switch (sidx)
					{
						case "height":
							query = query.OrderByDescending(x => x.Height);
							break;
						case "voltageClass":
							query = query.OrderByDescending(x => x.VoltageClass.Name);
							break;
						case "typeBarrier":
							query = query.OrderByDescending(x => x.TypeBarrier.SortNumber);
							break;
						case "supportLength":
							query = query.OrderByDescending(x => x.SupportLength);
							break;
						case "spanLength":
							query = query.OrderByDescending(x => x.SpanLength);
							break;
					}
				}

				// This count is taken after filtering but before paging, so records covers every
				// match.
				var totalRecords = query.Count();

				// Pages start at 1: page 3 with rows 20 skips 40 rows and takes the next 20.
				var results = query
				              .Select(x => new
				                           {
					                           id = x.Id,
					                           voltageClassId = x.VoltageClassId,
					                           voltageClassName = x.VoltageClass.Name,
					                           typeBarrierId = x.TypeBarrierId,
					                           typeBarrierName = x.TypeBarrier.Name,
					                           supportLength = x.SupportLength,
					                           spanLength = x.SpanLength,
					                           height = x.Height,
					                           currentNorming = (int)x.CurrentNorming,
					                           currentNormingName = EnumHelper.GetDescription(x.CurrentNorming),
					                           temperatureNorming = (int)x.TemperatureNorming,
					                           temperatureNormingName = EnumHelper.GetDescription(x.TemperatureNorming),
				                           })
				              .Skip(rows * (page - 1))
				              .Take(rows)
				              .ToList();

				// total rounds up, so 45 records at 20 rows gives 2.25 and therefore 3 pages. A
				// rows value of 0 makes the decimal division throw, and the catch then returns an
				// error.
				return Json(new
				            {
					            rows = results,
					            records = totalRecords,
					            total = Math.Ceiling((decimal)totalRecords / rows),
					            page = page
				            });
			}
			catch (Exception e)
			{
				Logger.AddLogAsync(e);
				return Error(e);
			}
		}
	}
}
