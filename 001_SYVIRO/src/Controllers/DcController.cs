/*
 * Serves the division (Dc) reference page and the JSON endpoints behind its tree: full or lazily
 * expanded trees of divisions, lines and spans, a text search that returns node ids to open, a
 * sub-division list, edit, delete and a name-uniqueness check. Each read endpoint first gets the
 * user's division ids from GetUserDcIds and keeps divisions whose own id or parent id is in that
 * set. Tree nodes share one string id scheme: a division node is its lowercase Guid, a line node
 * is "lineId_dcId" and a span node is "spanId_lineId". Parents link through these strings, and the
 * search results use the same strings. Edit, delete and the uniqueness check open their own
 * MVLContext instead of using the inherited _db.
 */
using GlobalLibrary;
using GlobalLibrary.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using SYVIRO.Data.Utilities;
using MvlHelper;
using MVL.Helpers;
using SYVIRO.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYVIRO.Controllers
{
    public class DcController : BaseController
    {
        #region Constructor

        /// <summary>
        /// Hands the context, view render service and memory cache to BaseController and keeps
        /// nothing itself.
        /// </summary>
        public DcController(MVLContext context, IViewRenderService service, Microsoft.Extensions.Caching.Memory.IMemoryCache cache) : base(context, service, cache)
        {
        }

        #endregion Constructor

        #region Implementation BaseController
        /// <summary>
        /// Partial view path for the division edit dialog, supplied through BaseController's
        /// abstract property.
        /// </summary>
        protected override string _partialViewPath => "Shared/EditDialogs/_editDcPartial";
        #endregion

        #region CRUD

        public IActionResult Index()
        {
            // The view path is app-relative, so the page is taken from Views/Reference and not
            // from a folder named after the controller.
            return View($"~/Views/Reference/Dc.cshtml");
        }

        /// <summary>
        /// Загрузка дерева
        /// </summary>
        /// <param name="typeLoad">Что загружать: dc- только подразделения, line - подразделения и линии, span - подразделения, линии и пролеты</param>
        public ActionResult LoadDcTree(string typeLoad = "dc")
        {
            try
            {
                var result = new List<TreeJs>();
                // Division ids visible to the current user; every tree query below filters against
                // this set.
                var ids = GetUserDcIds(true);
                // A division qualifies when its id or its parent id is in ids. The parent test
                // compares uppercase strings, so a null ParentID becomes "" and never matches.
                // Example: with ids = {A}, A and its direct children are returned, but A's
                // grandchildren are not.
                var query = _db.Dcs.AsNoTracking().Where(dc => ids.Any(x => x == dc.Id || (x + "").ToUpper() == (dc.ParentID + "").ToUpper()));
                if (typeLoad == "line" || typeLoad == "span")
                {
                    // Lines and their voltage classes are loaded eagerly because the loop below
                    // sorts and labels by VoltageClass.Name.
                    query = query.Include(x => x.Lines).ThenInclude(d => d.Line).ThenInclude(l => l.VoltageClass);
                }
                if (typeLoad == "span")
                {
                    // Span mode walks Lines again so that the spans are also included alongside
                    // the voltage class path.
                    query = query.Include(x => x.Lines).ThenInclude(d => d.Line).ThenInclude(l => l.Spans);
                }


                // A division whose parent is not in ids gets the root marker "#". Top-level
                // divisions and children of GuideHelper.Dc.IA are typed "mes", all others "pmes".
                // Only divisions without a parent start opened.
                result.AddRange(query.Select(x => new TreeJs
                {
                    Id = (x.Id + "").ToLower(),
                    Parent = x.ParentID != null && ids.Any(id => id == x.ParentID) ? (x.ParentID + "").ToLower() : "#",
                    Text = x.Name,
                    Type = x.ParentID == null || x.ParentID == GuideHelper.Dc.IA ? "mes" : "pmes",
                    State = new TreeJsState { Opened = x.ParentID == null }
                }));
                if (typeLoad == "line" || typeLoad == "span")
                {
                    // Runs the query a second time to load divisions that have lines. A line
                    // linked to several divisions is emitted once under each of them.
                    foreach (var dc in query.Where(x => x.Lines.Count > 0).ToList())
                    {
                        foreach (var dcLine in dc.Lines.OrderBy(x => x.Line.VoltageClass.Name).ThenBy(x => x.Line.Name))
                        {
                            var line = dcLine.Line;
                            // An unnamed line is labelled "from - to" from its end point names.
                            var name = line.Name.IsEmpty() ? line.NameFrom + " - " + line.NameTo : line.Name;
                            // Combining line and division ids keeps the node ids distinct when a
                            // line appears under two divisions. The span count is a separate
                            // database query for each line.
                            result.Add(new TreeJs
                            {
                                Id = (line.Id + "_" + dc.Id).ToLower(),
                                Parent = (dc.Id + "").ToLower(),
                                Text = name + ", Пролеты: " + _db.Spans.Where(s => s.LineId == line.Id).CountAsync().Result.ToString() + ", U(кВ): " + line.VoltageClass.Name.ToString(),
                                Type = "line"
                            });
                            if (typeLoad == "span")
                            {
                                foreach (var span in line.Spans)
                                {
                                    // The span's parent string matches the line node id above, so
                                    // the spans hang under every copy of that line.
                                    result.Add(new TreeJs
                                    {
                                        Id = (span.Id + "_" + line.Id).ToLower(),
                                        Parent = (line.Id + "_" + dc.Id).ToLower(),
                                        Text = span.GetName(),
                                        Type = "span"
                                    });
                                }
                            }
                        }
                    }
                }


                return Success(result);
            }
            catch (Exception e)
            {
                // The exception is logged and only its message is returned to the client.
                Logger.AddLogAsync(e);
                return Error(e.Message);
            }
        }
        /// <summary>
        /// Загрузка дерева
        /// </summary>
        /// <param name="typeLoad">Что загружать: dc- только подразделения, line - подразделения и линии, span - подразделения, линии и пролеты</param>
        /// <param name="dcId">Id родительского подразделения для загрузки дочерних. Сначала Id линии потом Id Дс через _.  (5F88C45C-EFCA-45C0-81BA-AAB3A80AB4CA_B5EF4301-CAC3-47B5-8A9F-A283CEFE8434)</param>
        public ActionResult LoadDcTreeAsync(string typeLoad = "dc", string dcId = null)
        {
            try
            {
                var result = new List<TreeJs>();
                var ids = GetUserDcIds(true);
                // dcId is null for the first level, a division Guid when expanding a division, or
                // "lineId_dcId" when expanding a line node. In the last case it does not parse as
                // a Guid.
                Guid? filialId = dcId.ToGuid();
                Guid? lineId = null;
                //нам передающли Id линии. Соответвенно найдем подразделение связанное с этойлинией
                if (filialId.IsEmpty() && dcId != null && dcId.Length > 1)
                {
                    // Example: "L_D" gives filialId = D and lineId = L. A string without "_"
                    // leaves filialId empty.
                    var tryParseArr = dcId.Split('_');
                    if (tryParseArr.Length > 1)
                    {
                        filialId = tryParseArr[1].ToGuid();
                        lineId = tryParseArr[0].ToGuid();
                    }
                }
                // An empty Guid is turned into null so that the checks below only need to test for
                // null.
                if (filialId.IsEmpty())
                {
                    filialId = null;
                }
                IQueryable<Dc> query = null;
                //отображать его потомков
                if (filialId != null)
                {
                    // With a division given, only that division is selected, and it must still
                    // pass the ids filter.
                    query = _db.Dcs.AsNoTracking().Where(dc => dc.Id == filialId && ids.Any(x => x == dc.Id || (x + "").ToUpper() == (dc.ParentID + "").ToUpper()));
                }
                else
                {
                    query = _db.Dcs.AsNoTracking().Where(dc => ids.Any(x => x == dc.Id || (x + "").ToUpper() == (dc.ParentID + "").ToUpper()));
                }
                if (lineId != null)
                {
                    // When a line node is expanded, only divisions linked to that line are kept.
                    query = query.Where(x => x.Lines.Any(l => l.LineId == lineId));
                }
                if (typeLoad == "line" || typeLoad == "span")
                {
                    if (filialId != null)
                    {
                        query = query.Include(x => x.Lines).ThenInclude(d => d.Line).ThenInclude(l => l.VoltageClass);
                    }
                    else
                    {
                        // At the top level only the link rows are loaded. That is enough for the
                        // line count and the Children flag.
                        query = query.Include(x => x.Lines);
                    }
                }

                // Spans are included only when a division is being expanded. The top level never
                // needs them.
                if (typeLoad == "span" && filialId != null && lineId == null)
                {
                    query = query.Include(x => x.Lines).ThenInclude(d => d.Line).ThenInclude(l => l.Spans);
                }
                else if (typeLoad == "span" && filialId != null && lineId != null)
                {
                    query = query.Include(x => x.Lines).ThenInclude(d => d.Line).ThenInclude(l => l.Spans);
                }
                else if (typeLoad == "span")
                {
                    query = query.Include(x => x.Lines);
                }


                // Division nodes are emitted only for the first level. Expanding a division
                // returns its line nodes instead. The Children flag tells the tree whether a
                // division can be expanded, and it is false in "dc" mode.
                if (filialId == null)
                {
                    result.AddRange(query.Select(x => new TreeJs
                    {
                        Id = (x.Id + "").ToLower(),
                        Parent = x.ParentID != null && ids.Any(id => id == x.ParentID) ? (x.ParentID + "").ToLower() : "#",
                        Text = x.Name + ((x.Lines.Any()) ? ", Линий: " + x.Lines.Count() : ""),
                        Type = x.ParentID == null || x.ParentID == GuideHelper.Dc.IA ? "mes" : "pmes",
                        Children = typeLoad == "dc" ? false : x.Lines.Any(),
                        State = new TreeJsState { Opened = x.ParentID == null }
                    }));
                }
                if (typeLoad == "line" || typeLoad == "span")
                {
                    if (filialId != null)
                    {
                        foreach (var dc in query.Where(x => x.Lines.Count > 0).ToList())
                        {
                            foreach (var dcLine in dc.Lines.OrderBy(x => x.Line.VoltageClass.Name).ThenBy(x => x.Line.Name))
                            {
                                var line = dcLine.Line;
                                var name = line.Name.IsEmpty() ? line.NameFrom + " - " + line.NameTo : line.Name;
                                // When a line node is being expanded, the line itself is not
                                // emitted again. Only span nodes follow.
                                if (lineId == null)
                                {
                                    result.Add(new TreeJs
                                    {
                                        Id = (line.Id + "_" + dc.Id).ToLower(),
                                        Parent = (dc.Id + "").ToLower(),
                                        Children = line.Spans.Any() && typeLoad == "span",
                                        Text = name + ", Пролеты: " + _db.Spans.Where(s => s.LineId == line.Id).Count().ToString() + ", U(кВ): " + line.VoltageClass.Name.ToString(),
                                        Type = "line"
                                    });
                                }
                                if (typeLoad == "span")
                                {
                                    foreach (var span in line.Spans)
                                    {
                                        result.Add(new TreeJs
                                        {
                                            Id = (span.Id + "_" + line.Id).ToLower(),
                                            Parent = (line.Id + "_" + dc.Id).ToLower(),
                                            Text = span.GetName(),
                                            Type = "span"
                                        });
                                    }
                                }
                            }
                        }


                    }

                }
                // Returns the bare list through Json, not wrapped by Success as in LoadDcTree.
                return Json(result);
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e);
                return Error(e.Message);
            }
        }
        /// <summary>
        /// Поиск по дереву
        /// </summary>
        /// <returns>Id через _ в строчном варианте </returns>
        public ActionResult SearchTreeAsync(string text, string typeLoad = "dc")
        {
            try
            {
                var result = new List<string>();
                var userIds = GetUserDcIds(true);
                // Empty search text returns an empty array without querying the database.
                if (text.IsEmpty())
                {
                    return Success(Array.Empty<string>());
                }
                // The text and every compared column are uppercased, so Contains matches
                // regardless of case.
                text = text.ToUpper();
                using (var context = new MVLContext())
                {
                    // Ids of every line linked to any of the user's divisions. Later line and span
                    // matches must fall in this set.
                    var lineIds = context.DcLine.AsNoTracking().Include(x => x.Line).Include(x => x.Dc).Where(x => userIds.Any(u => u == x.DcID)).Select(x => x.LineId).ToList();
                    // A matching division contributes its parent's id, which is the node to open
                    // to reveal it. A top-level match contributes "".
                    result.AddRange(context.Dcs.AsNoTracking().Where(x => x.Name.ToUpper().Contains(text) && userIds.Any(u => u == x.Id)).Select(x => (x.ParentID + "").ToLower()));
                    if (typeLoad == "line" || typeLoad == "span")
                    {
                        // Each name column is matched only when it is non-empty. A line matches if
                        // any of its three names contains the text.
                        var  lines = context.Lines.AsNoTracking().Include(x => x.Dcs).ThenInclude(x => x.Dc).Where(x => ((string.IsNullOrEmpty(x.Name) ? false : x.Name.ToUpper().Contains(text)) || (string.IsNullOrEmpty(x.NameTo) ? false : x.NameTo.ToUpper().Contains(text)) || (string.IsNullOrEmpty(x.NameFrom) ? false : x.NameFrom.ToUpper().Contains(text))) && lineIds.Any(u => u == x.Id)).ToList();
                        // For each matching line and each division it links to, three ids are
                        // added: the division's parent, the division, and the "lineId_dcId" line
                        // node. Example: line L in division D under P adds "p", "d" and "l_d".
                        // Duplicates are not removed.
                        result.AddRange(lines.SelectMany(x => x.Dcs.Select(dc => (dc.Dc.ParentID + "").ToLower())).ToList());
                        result.AddRange(lines.SelectMany(x => x.Dcs.Select(dc => (dc.DcID + "").ToLower())).ToList());
                        result.AddRange(lines.SelectMany(x => x.Dcs.Select(dc => (dc.LineId + "_" + dc.DcID).ToLower())).ToList());
                        if (typeLoad == "span")
                        {
                            // A span matches on either support number. It adds the line node id of
                            // every division its line is linked to, so the client opens those
                            // lines to show it.
                            result.AddRange(context.Spans.AsNoTracking().Include(x => x.Line).ThenInclude(x => x.Dcs).Where(x => ((x.NumberSupport1.ToUpper()).Contains(text) || (x.NumberSupport2.ToUpper()).Contains(text)) && lineIds.Any(u => u == x.LineId)).ToList().SelectMany(x => x.Line.Dcs.Select(dc => (dc.LineId + "_" + dc.DcID).ToLower()).ToList()).Select(x => x.ToLower()));
                        }
                    }
                    return Success(result.ToArray());
                }
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e);
                return Error(e);
            }
        }
        /// <summary>
        /// Найти список пмес, к которым привязаны текущие пользователи
        /// </summary>
        public ActionResult LoadPmesList()
        {
            try
            {
                var ids = GetUserDcIds(true);
                // Keeps divisions in ids or whose parent is in ids, excluding GuideHelper.Dc.IA
                // itself and its direct children. The result is ordered by name and returned as
                // id/name pairs.
                var query = _db.Dcs.AsNoTracking().Where(x => ids.Any(id => id == x.Id || id == x.ParentID) && x.ParentID != MvlHelper.GuideHelper.Dc.IA && x.Id != MvlHelper.GuideHelper.Dc.IA).OrderBy(x => x.Name);
                return Success(query.Select(x => new ListItem<Guid>(x.Id, x.Name)));
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e);
                // The client receives a fixed message, and the exception text is only logged.
                return Error("Не удалось получить список ПМЭС");
            }
        }

        /// <summary>
        /// Редактировать
        /// </summary>
        /// <param name="dc"></param>
        /// <returns></returns>
        public ActionResult EditDc(Dc dc)
        {
            try
            {
                using (var db = new MVLContext())
                {
                    // An empty Id marks a new record. The Guid is assigned before IsApplyAdd, and
                    // the entity is added only if that check passes. Either way the Id is returned
                    // below.
                    if (dc.Id == Guid.Empty)
                    {
                        dc.Id = Guid.NewGuid();
                        if (dc.IsApplyAdd())
                        {
                            db.Dcs.Add(dc);
                        }
                    }
                    else
                    {
                        // Lines and Users are loaded together with the tracked entity before
                        // IsChange compares it with the posted values and Update copies them.
                        var editDc = db.Dcs.Include(x => x.Lines).Include(x => x.Users).FirstOrDefault(x => x.Id == dc.Id);
                        if (editDc != null)
                        {
                            if (editDc.IsChange(dc))
                            {
                                // диалог передаёт только имя и родителя: линии и пользователи подразделения остаются
                                editDc.Update(dc, true);
                            }
                        }
                    }
                    // One SaveChanges covers both the insert and the update branch. If nothing was
                    // added or changed, no rows are written.
                    db.SaveChanges();
                }
                return Success(dc.Id);
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e);
                return Error(e);
            }
        }

        /// <summary>
        /// Удалить
        /// </summary>
        /// <returns></returns>
        public ActionResult RemoveDc(Guid dcId, bool isIgnore = false)
        {
            try
            {
                using (var db = new MVLContext())
                {
                    // Lines, Users and ChildDcs are loaded so that IsApplyDelete and the error
                    // list below can inspect their counts.
                    var row = db.Dcs.Include(x => x.Lines).Include(x => x.Users).Include(x => x.ChildDcs).FirstOrDefault(x => x.Id == dcId);
                    if (row.IsApplyDelete())
                    {
                        db.Dcs.Remove(row);
                        //если удалить с игнорированием, значит мы не будем грузить больше этот объект при обновлении
                        if (isIgnore)
                        {
                            // The ignore setting stores the deleted division's parent id and name
                            // with type Dispatch.
                            var importIgnoreSetting = new ImportIgnoreSetting()
                            {
                                Id = Guid.NewGuid(),
                                ParentID = row.ParentID,
                                TypeIgnore = ETypeIgnore.Dispatch,
                                Value = row.Name
                            };
                            ImportIgnoreSettingHelper.AddSetting(importIgnoreSetting, db);
                        }
                    }
                    else
                    {
                        // Each blocking relation adds its own message, and all of them are
                        // returned together in one error result.
                        IList<string> errors = new List<string>();
                        if (row.Lines.Count > 0)
                        {
                            errors.Add("Отредактируйте все связанные линии;");
                        }
                        if (row.Users.Count > 0)
                        {
                            errors.Add("Отредактируйте всех связанных пользователей;");
                        }
                        if (row.ChildDcs.Count > 0)
                        {
                            errors.Add("Отредактируйте все связанные подразделения;");
                        }
                        return Error(errors);
                    }
                    db.SaveChanges();
                    return Success(true);
                }
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e);
                return Error("Не удалось удалить запись :" + e.Message);
            }
        }
        #endregion







        /// <summary>
        /// Returns 200 when no division has this exact name, or when the division that has it is
        /// the one being edited. Otherwise it returns 409. Example: editing X with X's current name
        /// gives 200, and a new record with that name gives 409.
        /// </summary>
        [HttpGet]
        public ActionResult IsUniqueName(string objName, Guid? id)
        {
            try
            {
                using (var db = new MVLContext())
                {
                    // An empty Guid is treated like a missing id, meaning a new record.
                    if (id.IsEmpty())
                    {
                        id = null;
                    }
                    // Only the first division with exactly this name is compared.
                    var brig = db.Dcs.AsNoTracking().FirstOrDefault(x => x.Name == objName);
                    if (brig == null)
                        return Ok();
                    if (id == null || !id.HasValue)
                        return StatusCode(409);
                    if (brig?.Id == id.Value)
                        return Ok();
                    return StatusCode(409);
                }
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e);
                // Any failure returns 400 without details. The exception is only logged.
                return BadRequest();
            }


        }
    }
}
