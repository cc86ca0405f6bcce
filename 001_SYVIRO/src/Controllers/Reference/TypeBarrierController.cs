/*
 * Serves the barrier type reference through BaseReferenceWithSortNumController and adds a delete
 * check against the Barriers that use each type.
 */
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


namespace SYVIRO.Controllers
{
    public class TypeBarrierController : BaseReferenceWithSortNumController<TypeBarrier, string>
    {
        protected override string _partialViewPath => "Shared/EditDialogs/_editTypeBarrierPartial";

        protected override string _viewPath => "~/Views/Reference/TypeBarrier.cshtml";

        public TypeBarrierController(MVLContext context, IViewRenderService service, IMemoryCache cache) : base(
            context, service, cache)
        {
        }

        /// <summary>
        /// Answers Error only when isDel is true and some barrier has this type id; a null id, an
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
                    var isUsed = _db.Barriers.Any(x => x.TypeBarrierId == id);
                    return isUsed && isDel ? Error("Произошла непредвиденная ошибка.") : Success(true);
                }
                return Success(true);
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }
    }
}
