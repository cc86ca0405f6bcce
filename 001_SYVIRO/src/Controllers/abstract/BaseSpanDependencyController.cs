/*
 * Serves a generic edit grid for entities that belong to a span. Index renders the view at
 * _viewPath, and each subclass supplies LoadRows. RemoveRow and EditRow delete, insert or update
 * single rows through the shared _db context, each committing once with SaveChanges and turning
 * any exception into an Error result. GetRows gives subclasses a read-only query already filtered
 * to one span.
 */
using System;
using System.Linq;
using GlobalLibrary;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using SYVIRO.Data.Utilities;
using SYVIRO.Models.Base;

namespace SYVIRO.Controllers
{
    public abstract class BaseSpanDependencyController<TEntity>:BaseController
        where TEntity:class,IIdEntity<Guid>,IUpdatedEntity<TEntity>,ISpanDependency
    {
        /// <summary>
        /// Subclasses supply this path; Index renders it, and _partialViewPath is fixed to null for
        /// this controller family.
        /// </summary>
        protected abstract string _viewPath { get; }

        public BaseSpanDependencyController(MVLContext context, IViewRenderService service, IMemoryCache cache)
            : base(context, service, cache)
        {
        }

        protected override string _partialViewPath
        {
            get { return null; }
        }

        public IActionResult Index()
        {
            return View(_viewPath);
        }

        public abstract ActionResult LoadRows(string sidx, string sord, Guid spanId, string param);

        protected virtual IQueryable<TEntity> GetRows(Guid spanId)
        {
            // AsNoTracking means _db does not track the returned entities, so later SaveChanges
            // calls do not save edits made to them.
            return _db.Set<TEntity>().AsNoTracking().Where(x => x.SpanId == spanId);
        }

        public virtual ActionResult RemoveRow(Guid id)
        {
            try
            {
                // A tracked lookup is needed here so that Remove can act on it; an unknown id
                // gives no delete but still returns Success.
                var obj =  _db.Set<TEntity>().FirstOrDefault(x => x.Id == id);
                if (obj.IsNotNull()&&obj.IsApplyDelete())
                {
                    _db.Remove(obj);
                    _db.SaveChanges();
                }

                return Success();
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        public virtual ActionResult EditRow(TEntity obj)
        {
            try
            {
                if (obj == null)
                {
                    return Error("");
                }

                // An empty Id marks a new row, and the Guid is assigned before Add so that Success
                // can return it to the caller.
                if (obj.Id.IsEmpty())
                {
                    obj.Id = Guid.NewGuid();
                    _db.Set<TEntity>().Add(obj);
                   
                }
                else
                {
                    // For an existing Id, the stored row is loaded tracked and Update copies the
                    // posted values onto it. If no row matches, nothing is written and Success
                    // still returns the posted Id.
                    var info = _db.Set<TEntity>().FirstOrDefault(x => x.Id == obj.Id);
                    if (info.IsNotNull())
                    {
                        info.Update(obj);
                    }
                }
                _db.SaveChanges();
                return Success(obj.Id);
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }
    }
}
