/*
 * Serves the terrain type reference through BaseReferenceWithSortNumController and adds a delete
 * check. The check blocks deletion of a terrain type that any Span still uses.
 */
#region

using System;
using System.Linq;
using GlobalLibrary;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using SYVIRO.Data.Utilities;
using SYVIRO.Models;
using SYVIRO.Models.BussinessModels;
using SYVIRO.Models.Enums;

#endregion

namespace SYVIRO.Controllers
{
    public class TypeTerrainController : BaseReferenceWithSortNumController<TypeTerrain, string>
    {
        #region Properties

        protected override string _partialViewPath => "Shared/EditDialogs/_editTypeTerrainPartial";

        protected override string _viewPath => "~/Views/Reference/TypeTerrain.cshtml";

        #endregion

        #region Constructors

        public TypeTerrainController(MVLContext context, IViewRenderService service, IMemoryCache cache) : base(
            context, service, cache)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Answers Error only when isDel is true and some span has this terrain type; a null id, an
        /// unused type, or isDel false give Success(true). Exceptions return 400 and are not
        /// logged.
        /// </summary>
        [HttpGet]
        public ActionResult IsApplyDelete(Guid? id, bool isDel)
        {
            try
            {
                if (id.HasValue)
                {
                    var isUsed = _db.Spans.Any(x => x.TypeTerrainId == id);
                    return isUsed && isDel ? Error("Произошла непредвиденная ошибка.") : Success(true);
                }
                return Success(true);
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        #endregion
    }
}
