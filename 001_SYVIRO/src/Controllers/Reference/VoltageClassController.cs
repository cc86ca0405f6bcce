/*
 * Binds the voltage-class reference table, keyed by float, to its page view and edit-dialog
 * partial; it declares no actions of its own, so any request handling comes from
 * BaseReferenceController with the injected context, renderer and cache.
 */
using Microsoft.AspNetCore.Mvc;
using SYVIRO.Models;
using SYVIRO.Data.Utilities;
using Microsoft.Extensions.Caching.Memory;

namespace SYVIRO.Controllers
{
    public class VoltageClassController : BaseReferenceController<VoltageClass, float>
    {

        protected override string _partialViewPath
        {
            get
            {
                return "Shared/EditDialogs/_editVoltageClassPartial";
            }
        }

        protected override string _viewPath
        {
            get
            {
                return "~/Views/Reference/VoltageClass.cshtml";
            }
        }

        public VoltageClassController(MVLContext context, IViewRenderService service, IMemoryCache cache) : base(context, service, cache)
        { }
    }
}
