/*
 * Serves the air pollution type reference through BaseReferenceWithSortNumController and adds a
 * delete check. The check refuses deletion of a type that any MeteringConditions row still uses.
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
    public class TypeAirPolutionController : BaseReferenceWithSortNumController<TypeAirPolution, string>
    {
        #region Properties

        protected override string _partialViewPath => "Shared/EditDialogs/_editTypeAirPolutionPartial";

        protected override string _viewPath => "~/Views/Reference/TypeAirPolution.cshtml";

        #endregion

        #region Constructors

        public TypeAirPolutionController(MVLContext context, IViewRenderService service, IMemoryCache cache) : base(
            context, service, cache)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Answers Error with a generic message only when isDel is true and a metering condition
        /// uses the type; a missing id, an unused type, or isDel false all give Success(true).
        /// Exceptions return 400.
        /// </summary>
        [HttpGet]
        public ActionResult IsApplyDelete(Guid? id, bool isDel)
        {
            try
            {
                if (id.HasValue)
                {
                    var isUsed = _db.MeteringConditions.Any(x => x.TypeAirPolutionId == id);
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
