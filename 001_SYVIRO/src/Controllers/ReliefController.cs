/*
 * Handles the relief points of a span, that is distance and height pairs, through a dropdown list
 * and a grid feed, both filtered by span id. The path overrides name the edit partial and the Span
 * page view. GetRows(spanId) supplies the grid's base query.
 */
using System;
using System.Linq;
using GlobalLibrary;
using GlobalLibrary.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using SYVIRO.Calculate.Logger.Attributes;
using SYVIRO.Data.Utilities;
using SYVIRO.Models;

namespace SYVIRO.Controllers
{
    public class ReliefController : BaseSpanDependencyController<Relief>
    {
        protected override string _partialViewPath => "Shared/EditDialogs/SpanPage/_editReliefPartial";
        protected override string _viewPath => "~/Views/Line/Span.cshtml";

        public ReliefController(MVLContext context, IViewRenderService service, IMemoryCache cache)
            : base(context, service, cache)
        {
        }

        /// <summary>
        /// Получить точки рельефа для пролета
        /// </summary>
        /// <param name="spanId">id пролета</param>
        /// <returns>Точки рельефа для пролета</returns>
        public ActionResult GetReliefList(Guid spanId)
        {
            try
            {
                // Ordered by Distance so the list runs along the span outward from the first
                // support named in each label.
                var query = _db.Reliefs.Where(x => x.SpanId == spanId)
                    .OrderBy(x => x.Distance);


                var reliefs = query
                    .Select(x => new ListItem<Guid>(x.Id, $"Расстояние от 1-ой опоры: {x.Distance}, высота: {x.Height}")).ToList();
                // The Guid.Empty "Нет" entry always comes first, so a span with no points still
                // yields a one-item list with a choice of no relief point.
                reliefs.Insert(0, new ListItem<Guid>(Guid.Empty, "Нет"));
                return Success(reliefs);
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }


        /// <summary>
        /// "asc" in any letter case sorts ascending and any other sord sorts descending. An sidx
        /// other than distance or height keeps the order GetRows gives. All rows are returned
        /// without paging.
        /// </summary>
        public override ActionResult LoadRows(string sidx, string sord, Guid spanId, string param)
		{
			try
			{
				var query = GetRows(spanId);

				if (sord.ToLower() == "asc")
					switch (sidx)
					{
						case "distance":
							query = query.OrderBy(x => x.Distance);
							break;
						case "height":
							query = query.OrderBy(x => x.Height);
							break;
					}
				else
					switch (sidx)
					{
						case "distance":
							query = query.OrderByDescending(x => x.Distance);
							break;
						case "height":
							query = query.OrderByDescending(x => x.Height);
							break;
					}

				return Json(query.Select(x => new
				{
					id = x.Id,
					distance = x.Distance,
					height = x.Height
				}));
			}
			catch (Exception e)
			{
				return Error(e);
			}
		}
	}
}
