/*
 * Serves the terminal equipment type reference through BaseReferenceController, adding a check of
 * whether a type can be deleted while terminals still use it.
 */
#region

using System;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using SYVIRO.Data.Utilities;
using SYVIRO.Models;
using SYVIRO.Models.BussinessModels;
using SYVIRO.Models.Enums;

#endregion

namespace SYVIRO.Controllers
{
    public class TypeTerminalController : BaseReferenceController<TypeTerminalEquipment,string>
    {
        #region Properties

        protected override string _partialViewPath => "Shared/EditDialogs/_editTypeTerminalPartial";

        protected override string _viewPath => "~/Views/Reference/TypeTerminal.cshtml";

        #endregion

        #region Constructors

        public TypeTerminalController(MVLContext context, IViewRenderService service, IMemoryCache cache) : base(context, service, cache)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Counts the TerminalEquipments of this type and reports true only at zero. Unlike the
        /// sort-number reference controllers, an in-use type returns Success(false) rather than
        /// Error, and exceptions are logged before Error is returned.
        /// </summary>
        public ActionResult IsApplyDelete(Guid id)
        {
            try
            {
                var count = _db.TerminalEquipments.Count(x => x.TypeTerminalEquipmentId == id);
                return Success(count == 0);
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e);
                return Error(e);
            }
        }

        #endregion
    }
}
