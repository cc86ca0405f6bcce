/*
 * Serves the wind terrain type reference through BaseReferenceWithSortNumController. It adds one
 * lookup that returns the AllowableDirectoryId stored on a single TypeTerrainForWind record.
 */
#region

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
    public class TypeTerrainWindController : BaseReferenceWithSortNumController<TypeTerrainForWind, string>
    {
        #region Properties

        protected override string _partialViewPath => "Shared/EditDialogs/_editTypeTerrainWindPartial";

        protected override string _viewPath => "~/Views/Reference/TypeTerrainWind.cshtml";

        #endregion

        #region Constructors

        public TypeTerrainWindController(MVLContext context, IViewRenderService service, IMemoryCache cache)
            : base(context, service, cache)
        {
        }

        #endregion

        /// <summary>
        /// Нормативный документ типа местности - для диалога изменения, где он только показывается
        /// </summary>
        [HttpGet]
        public ActionResult GetAllowableDirectory(System.Guid id)
        {
            // The projection reads only AllowableDirectoryId from the database; when no record has
            // the id, FirstOrDefault yields the default of that id's type. No try/catch is used
            // here, so database errors reach the caller.
            return Success(_db.TypeTerrainForWind.Where(x => x.Id == id).Select(x => x.AllowableDirectoryId).FirstOrDefault());
        }
    }
}
