/*
 * Starts background imports from uploaded files (wires, lines, terminal equipment, line equipment,
 * spans, Delphi database files and allowed distances) and lets the browser poll their progress.
 * Each upload action reads options from the posted form and parses the files through FileParser.
 * Most of them first refuse to start while the static _tasks registry holds an unfinished import
 * of the same type. Each then saves a HistoryImport row keyed by a new task id, starts the import
 * without awaiting it and returns the id. Progress reaches the registry through a
 * Progress<TaskProgress> handler, and GetProgress reports it and drops entries once they are
 * finished or failed. The remaining GET actions list enum values for filters.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.SqlServer.Server;
using SYVIRO.Data.Import;
using SYVIRO.Data.Utilities;
using SYVIRO.Models;
using SYVIRO.Models.BussinessModels;
using SYVIRO.Models.BussinessModels.Import;
using SYVIRO.Models.Enums;
using System.Threading.Tasks;
using DbCustomLogger.Models;
using GlobalLibrary;
using GlobalLibrary.Models;
using SYVIRO.Data.Import.FileParser;
using MVL.Helpers;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.EntityFrameworkCore;

namespace SYVIRO.Controllers
{
    public class ImportController : BaseController
    {
        /// <summary>
        /// Static, so one registry is shared by every request and controller instance for the life
        /// of the process; keyed by task id, it holds the same TaskProgress object that is passed
        /// to each import. Only GetProgress removes entries.
        /// </summary>
        private static IDictionary<Guid, TaskProgress> _tasks = new ConcurrentDictionary<Guid, TaskProgress>();

        public ImportController(MVLContext context, IViewRenderService service, IMemoryCache cache) : base(context, service, cache)
        {

        }
        /// <summary>
        /// Wire import accepts either plain text lines or an Excel sheet from the same upload; the
        /// "type" form field names the import for the concurrency check and progress tracking.
        /// </summary>
        public ActionResult UploadWireFile()
        {
            try
            {
                if (!Request.Form.ContainsKey("type"))
                {
                    return Error("Не получен тип импорта");
                }
                var typeImport = (string)Request.Form["type"] ?? "";
                // Refuses a new import while any registered task of the same type, compared
                // case-insensitively, is below 100% and not failed; a finished or failed task no
                // longer blocks, even before GetProgress removes it.
                var anotherTask = _tasks.Values.FirstOrDefault(x => x.Type.ToLower() == typeImport.ToLower() && x.Progress < 100 && !x.IsError);
                if (anotherTask != null)
                {
                    return Error($"Уже запущен импорт другим пользователем, дождитесь его окончания. Прогресс выполнения: {anotherTask.Progress}%");
                }
                var lines = FileParser.GetFileLines(Request.Form.Files);
                IList<SqlDataRecord> wireData = null;
                // The Excel parse is tried only when no text lines came back, so at most one of
                // lines and wireData is filled; when both are empty the request is rejected.
                if (lines.IsNull() || lines.Length == 0)
                {
                    wireData = FileParser.GetExcelWireFileData(Request.Form.Files);
                    if (wireData.IsNull() || wireData.Count == 0)
                    {
                        return Error("Файл не получен или он пуст");
                    }
                }
                var taskId = Guid.NewGuid();
                var progress = new Progress<TaskProgress>();
                var taskProgress = new TaskProgress()
                {
                    TaskID = taskId,
                    Type = typeImport,
                    Progress = 0
                };

                // The history row is saved before the import starts, with the task id as
                // UpdateToken, so the record exists even if starting the import then throws.
                _db.HistoryImports.Add(new HistoryImport()
                {
                    UpdateToken = taskId,
                    Type = ETypeImport.Wire,
                    ImportDate = DateTime.UtcNow,
                    UserName = UserHelper.GetUserFullName(GetUserId(User))
                });
                _db.SaveChanges();
                // The task is neither awaited nor kept: the request ends while the import runs on,
                // and its state is visible only through taskProgress and _tasks.
                Task<string> task = null;
                if (lines.IsNotNull() && lines.Length > 0)
                {
                    task = Data.Import.Import.AddWires(lines, taskId, taskProgress, progress);
                }
                
                    
                if (wireData.IsNotNull() && wireData.Count > 0)
                {
                    task = Data.Import.Import.AddWires(wireData, taskId, taskProgress, progress);
                }

                // Progress_ProgressChanged copies each reported percentage into the TaskProgress
                // registered under the reported TaskID.
                progress.ProgressChanged += Progress_ProgressChanged;

                // Only from this point can other requests' concurrency checks and GetProgress see
                // the task.
                _tasks.Add(taskId, taskProgress);

                // The client passes this id to GetProgress to poll.
                return Success(taskId);
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Line import reads an Excel sheet and two optional flags: isImportVoltage is true and
        /// isImportDc is false when absent.
        /// </summary>
        public ActionResult UploadLineFile()
        {
            try
            {
                var lineData = FileParser.GetExcelLineFileData(Request.Form.Files);
                if (lineData.IsNull() || lineData.Count == 0)
                {
                    return Error("Файл не получен или он пуст");
                }
                var isDcLine = false;
                var isImportVoltage = true;
                if (!Request.Form.ContainsKey("type"))
                {
                    return Error("Не получен тип импорта");
                }
                var typeImport = (string)Request.Form["type"] ?? "";
                if (Request.Form.ContainsKey("isImportVoltage"))
                {
                    // bool.Parse accepts only "true" or "false" in any letter case; any other
                    // value, including the empty string used for null, throws and ends in Error(e)
                    // through the catch below.
                    isImportVoltage = bool.Parse((string)Request.Form["isImportVoltage"] ?? "");
                }
                if (Request.Form.ContainsKey("isImportDc"))
                {
                    isDcLine = bool.Parse((string)Request.Form["isImportDc"] ?? "");
                }
                var anotherTask = _tasks.Values.FirstOrDefault(x => x.Type.ToLower() == typeImport.ToLower() && x.Progress < 100 && !x.IsError);
                if (anotherTask != null)
                {
                    return Error($"Уже запущен импорт другим пользователем, дождитесь его окончания. Прогресс выполнения: {anotherTask.Progress}%");
                }
                var taskId = Guid.NewGuid();
                var progress = new Progress<TaskProgress>();
                var taskProgress = new TaskProgress()
                {
                    TaskID = taskId,
                    Type = typeImport,
                    Progress = 0
                };
                _db.HistoryImports.Add(new HistoryImport()
                {
                    UpdateToken = taskId,
                    ImportDate = DateTime.UtcNow,
                    Type = ETypeImport.Line,
                    UserName = UserHelper.GetUserFullName(GetUserId(User))
                });
                _db.SaveChanges();
                // ToArray materialises the user's Dc ids from GetUserDcIds(true) before the import
                // starts, so the background work receives a fixed array and not a deferred query.
                var task = Data.Import.Import.LinesImport(lineData, progress, taskProgress, isDcLine, taskId, GetUserDcIds(true).ToArray(), isImportVoltage);

                progress.ProgressChanged += Progress_ProgressChanged;

                _tasks.Add(taskId, taskProgress);

                return Success(taskId);
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// equipmentImportMode selects the parser: 1 reads the DTN equipment layout, while any
        /// other value, including a missing or non-numeric field that leaves it at 0, takes the
        /// typed-equipment path, which needs a chosen equipment type.
        /// </summary>
        public ActionResult UploadEquipmentFile()
        {
            try
            {
                int equipmentImportMode = 0;
                if (Request.Form.ContainsKey("equipmentImportMode"))
                {
                    if (int.TryParse((string)Request.Form["equipmentImportMode"] ?? "", out int mode))
                    {
                        equipmentImportMode = mode;
                    }
                }

                if (equipmentImportMode == 1)
                {
                    var data = FileParser.GetExcelEquipmentDtnFileData(Request.Form.Files);
                    if (data.IsNull())
                    {
                        return Error("Файл не получен или он пуст");
                    }

                    // On this path the file is parsed before the "type" field is checked, so a
                    // missing type is reported only after parsing returns data.
                    if (!Request.Form.ContainsKey("type"))
                    {
                        return Error("Не получен тип импорта");
                    }

                    var typeImport = (string)Request.Form["type"] ?? "";
                    var anotherTask = _tasks.Values.FirstOrDefault(x => x.Type.ToLower() == typeImport.ToLower() && x.Progress < 100 && !x.IsError);
                    if (anotherTask != null)
                    {
                        return Error($"Уже запущен импорт другим пользователем, дождитесь его окончания. Прогресс выполнения: {anotherTask.Progress}%");
                    }
                    var taskId = Guid.NewGuid();
                    var progress = new Progress<TaskProgress>();
                    var taskProgress = new TaskProgress()
                    {
                        TaskID = taskId,
                        Type = typeImport,
                        Progress = 0
                    };
                    _db.HistoryImports.Add(new HistoryImport()
                    {
                        UpdateToken = taskId,
                        ImportDate = DateTime.UtcNow,
                        Type = ETypeImport.TerminalEquipmentDtn,
                        UserName = UserHelper.GetUserFullName(GetUserId(User))
                    });
                    _db.SaveChanges();
                    // The DTN path passes no equipment type or voltage flag to its import.
                    var task = Data.Import.Import.ImportEquipmentDtnFromExcel(data, taskId, taskProgress, progress);

                    progress.ProgressChanged += Progress_ProgressChanged;

                    _tasks.Add(taskId, taskProgress);

                    return Success(taskId);
                }
                else
                {
                    // typeEquipmentImport must parse as a Guid that exists in
                    // TypeTerminalEquipments. TryParse leaves Guid.Empty on failure, and the next
                    // check rejects that, so a missing, malformed or unknown id all give the same
                    // error.
                    Guid equipmentTypeId = Guid.Empty;
                    if (Request.Form.ContainsKey("typeEquipmentImport"))
                    {
                        Guid.TryParse((string)Request.Form["typeEquipmentImport"] ?? "", out equipmentTypeId);
                    }

                    if (equipmentTypeId == Guid.Empty || !_db.TypeTerminalEquipments.Any(x => x.Id == equipmentTypeId))
                    {
                        return Error("Не выбран тип КО");
                    }

                    var data = FileParser.GetExcelEquipmentFileData(Request.Form.Files);
                    if (data.IsNull() || data.Count == 0)
                    {
                        return Error("Файл не получен или он пуст");
                    }

                    var isImportVoltage = true;
                    if (Request.Form.ContainsKey("isImportVoltage"))
                    {
                        isImportVoltage = bool.Parse((string)Request.Form["isImportVoltage"] ?? "");
                    }

                    if (!Request.Form.ContainsKey("type"))
                    {
                        return Error("Не получен тип импорта");
                    }

                    var typeImport = (string)Request.Form["type"] ?? "";
                    var anotherTask = _tasks.Values.FirstOrDefault(x => x.Type.ToLower() == typeImport.ToLower() && x.Progress < 100 && !x.IsError);
                    if (anotherTask != null)
                    {
                        return Error($"Уже запущен импорт другим пользователем, дождитесь его окончания. Прогресс выполнения: {anotherTask.Progress}%");
                    }
                    var taskId = Guid.NewGuid();
                    var progress = new Progress<TaskProgress>();
                    var taskProgress = new TaskProgress()
                    {
                        TaskID = taskId,
                        Type = typeImport,
                        Progress = 0
                    };
                    _db.HistoryImports.Add(new HistoryImport()
                    {
                        UpdateToken = taskId,
                        ImportDate = DateTime.UtcNow,
                        Type = ETypeImport.TerminalEquipmentDtn,
                        UserName = UserHelper.GetUserFullName(GetUserId(User))
                    });
                    _db.SaveChanges();
                    // The chosen equipment type and the voltage flag are passed on along with the
                    // task id and progress objects.
                    var task = Data.Import.Import.ImportEquipmentFromExcel(data, equipmentTypeId, isImportVoltage, taskId, taskProgress, progress);

                    progress.ProgressChanged += Progress_ProgressChanged;

                    _tasks.Add(taskId, taskProgress);

                    return Success(taskId);
                }
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Line-equipment import follows the same steps as the typed terminal-equipment path and
        /// adds isImportTerminal (default true) and the user's Dc ids.
        /// </summary>
        public ActionResult UploadLineEquipmentFile()
        {
            try
            {
                Guid equipmentTypeId = Guid.Empty;
                if (Request.Form.ContainsKey("typeEquipmentImport"))
                {
                    Guid.TryParse((string)Request.Form["typeEquipmentImport"] ?? "", out equipmentTypeId);
                }

                if (equipmentTypeId == Guid.Empty || !_db.TypeTerminalEquipments.Any(x => x.Id == equipmentTypeId))
                {
                    return Error("Не выбран тип КО");
                }

                var data = FileParser.GetExcelLineEquipmentFileData(Request.Form.Files);
                if (data.IsNull() || data.Count == 0)
                {
                    return Error("Файл не получен или он пуст");
                }

                var isImportVoltage = true;
                if (Request.Form.ContainsKey("isImportVoltage"))
                {
                    isImportVoltage = bool.Parse((string)Request.Form["isImportVoltage"] ?? "");
                }

                var isImportTerminal = true;
                if (Request.Form.ContainsKey("isImportTerminal"))
                {
                    isImportTerminal = bool.Parse((string)Request.Form["isImportTerminal"] ?? "");
                }

                if (!Request.Form.ContainsKey("type"))
                {
                    return Error("Не получен тип импорта");
                }

                var typeImport = (string)Request.Form["type"] ?? "";
                var anotherTask = _tasks.Values.FirstOrDefault(x => x.Type.ToLower() == typeImport.ToLower() && x.Progress < 100 && !x.IsError);
                if (anotherTask != null)
                {
                    return Error($"Уже запущен импорт другим пользователем, дождитесь его окончания. Прогресс выполнения: {anotherTask.Progress}%");
                }
                var taskId = Guid.NewGuid();
                var progress = new Progress<TaskProgress>();
                var taskProgress = new TaskProgress()
                {
                    TaskID = taskId,
                    Type = typeImport,
                    Progress = 0
                };
                _db.HistoryImports.Add(new HistoryImport()
                {
                    UpdateToken = taskId,
                    ImportDate = DateTime.UtcNow,
                    Type = ETypeImport.LineEquipment,
                    UserName = UserHelper.GetUserFullName(GetUserId(User))
                });
                _db.SaveChanges();
                // The arguments follow this method's own order (progress before taskProgress),
                // which differs from the other import calls in this controller.
                var task = Data.Import.Import.EquipmentsAsync(equipmentTypeId, data, taskId, progress, taskProgress, isImportTerminal,
                    isImportVoltage, GetUserDcIds(true).ToArray());

                progress.ProgressChanged += Progress_ProgressChanged;

                _tasks.Add(taskId, taskProgress);

                return Success(taskId);
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Span import targets one line: the line id comes from the lineId form field and the file
        /// layout from typeSpanImport.
        /// </summary>
        public ActionResult UploadSpanFile()
        {
            try
            {
                ESpanImport typeImport = ESpanImport.Text;
                Guid lineId = Guid.Empty;
                if (Request.Form.ContainsKey("typeSpanImport"))
                {
                    // When parsing fails, Enum.TryParse writes the enum's zero value into
                    // typeImport, replacing the Text default set above.
                    Enum.TryParse((string)Request.Form["typeSpanImport"] ?? "", out typeImport);
                }

                if(Request.Form.ContainsKey("lineId"))
                {
                    // lineId is read as underscore-separated parts with the Guid first, e.g.
                    // "<guid>_x" yields that Guid. A value with no underscore gives one part and
                    // leaves lineId empty, and so does a first part that is not a Guid.
                    string[] lineData = ((string)Request.Form["lineId"] ?? "").Split('_');
                    if (lineData.Length >= 2)
                    {
                        Guid.TryParse(lineData[0], out lineId);
                    }
                }

                if(lineId == Guid.Empty)
                {
                    return Error("Не передана линия для импорта");
                }

                var pointData = FileParser.GetExcelSpanFileData(Request.Form.Files, typeImport);
                if (pointData.IsNull() || pointData.Count == 0)
                {
                    return Error("Файл не получен или он пуст");
                }
                if (!Request.Form.ContainsKey("type"))
                {
                    return Error("Не получен тип импорта");
                }

                var typeImportCommand = (string)Request.Form["type"] ?? "";
                // Unlike the other uploads, this check also matches AreaID, so span imports into
                // different lines can run at the same time while a second import into the same
                // line is refused; here the type names are compared through ToUpper.
                var anotherTask = _tasks.Values.FirstOrDefault(x => x.Type.ToUpper() == typeImportCommand.ToUpper() && x.Progress < 100 && !x.IsError && x.AreaID == lineId);
                if (anotherTask != null)
                {
                    return Error($"Уже запущен импорт другим пользователем, дождитесь его окончания. Прогресс выполнения: {anotherTask.Progress}%");
                }
                var taskId = Guid.NewGuid();
                var progress = new Progress<TaskProgress>();
                var taskProgress = new TaskProgress()
                {
                    TaskID = taskId,
                    Type = typeImportCommand,
                    Progress = 0,
                    AreaID = lineId
                };
                _db.HistoryImports.Add(new HistoryImport()
                {
                    UpdateToken = taskId,
                    ImportDate = DateTime.UtcNow,
                    Type = ETypeImport.Span,
                    UserName = UserHelper.GetUserFullName(GetUserId(User))
                });
                _db.SaveChanges();
                // The same layout value handed to the parser is passed to the import.
                var task = Data.Import.Import.StartImportAsync(pointData, lineId, taskId, taskProgress, progress, typeImport);

                progress.ProgressChanged += Progress_ProgressChanged;

                _tasks.Add(taskId, taskProgress);

                return Success(taskId);
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Delphi database import into an existing line uses the same lineId parsing as span
        /// import; it does not look in _tasks for a running import before starting, and its
        /// TaskProgress carries no AreaID.
        /// </summary>
        public ActionResult UploadDelphiDbFile()
        {
            try
            {
                if (!Request.Form.ContainsKey("type"))
                {
                    return Error("Не получен тип импорта");
                }
                var typeImport = (string)Request.Form["type"] ?? "";

                Guid lineId = Guid.Empty;
                if (Request.Form.ContainsKey("lineId"))
                {
                    string[] lineData = ((string)Request.Form["lineId"] ?? "").Split('_');
                    if (lineData.Length >= 2)
                    {
                        Guid.TryParse(lineData[0], out lineId);
                    }
                }

                if (lineId.IsEmpty())
                {
                    return Error("Не указана линия в которую импортировать пролет");
                }
                var data = FileParser.GetDelphiDBData(Request.Form.Files);
                if (data.IsNull() || data.Count == 0)
                {
                    return Error("Файл не получен или он пуст");
                }
                var taskId = Guid.NewGuid();
                var progress = new Progress<TaskProgress>();
                var taskProgress = new TaskProgress()
                {
                    TaskID = taskId,
                    Type = typeImport,
                    Progress = 0
                };

                _db.HistoryImports.Add(new HistoryImport()
                {
                    UpdateToken = taskId,
                    Type = ETypeImport.Line,
                    ImportDate = DateTime.UtcNow,
                    UserName = UserHelper.GetUserFullName(GetUserId(User))
                });
                _db.SaveChanges();
                var task = Data.Import.Import.ParseLines(data, lineId, taskId, taskProgress, progress);

                progress.ProgressChanged += Progress_ProgressChanged;

                _tasks.Add(taskId, taskProgress);

                return Success(taskId);
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Allowed-distance import takes the running-task lookup before reading the voltage flag,
        /// and parses the file only after the check passes.
        /// </summary>
        public ActionResult UploadAllowDistanceFile()
        {
            try
            {
                if (!Request.Form.ContainsKey("type"))
                {
                    return Error("Не получен тип импорта");
                }
                var typeImport = (string)Request.Form["type"] ?? "";
                var anotherTask = _tasks.Values.FirstOrDefault(x => x.Type.ToLower() == typeImport.ToLower() && x.Progress < 100 && !x.IsError);
                var isImportVoltage = true;
                if (Request.Form.ContainsKey("isImportVoltage"))
                {
                    isImportVoltage = bool.Parse((string)Request.Form["isImportVoltage"] ?? "");
                }

                if (anotherTask != null)
                {
                    return Error($"Уже запущен импорт другим пользователем, дождитесь его окончания. Прогресс выполнения: {anotherTask.Progress}%");
                }
                var data = FileParser.GetExcelAllowDistanceFileData(Request.Form.Files);
                if (data.IsNull() || data.Count == 0)
                {
                    return Error("Файл не получен или он пуст");
                }
                var taskId = Guid.NewGuid();
                var progress = new Progress<TaskProgress>();
                var taskProgress = new TaskProgress()
                {
                    TaskID = taskId,
                    Type = typeImport,
                    Progress = 0
                };

                _db.HistoryImports.Add(new HistoryImport()
                {
                    UpdateToken = taskId,
                    ImportDate = DateTime.UtcNow,
                    Type = ETypeImport.DistanceInfo,
                    UserName = UserHelper.GetUserFullName(GetUserId(User))
                });
                _db.SaveChanges();
                // Task.Run queues ImportAllowDistance on the thread pool, so the request returns
                // without waiting for it, as the other uploads do.
                var task = Task.Run(() => Data.Import.Import.ImportAllowDistance(data, taskId, taskProgress, progress, isImportVoltage));

                progress.ProgressChanged += Progress_ProgressChanged;

                _tasks.Add(taskId, taskProgress);

                return Success(taskId);
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Polled by the client with the id from an upload action; returns the current percentage,
        /// the Result text and MessageLog, wrapped as Error when the import failed.
        /// </summary>
        [HttpGet]
        public ActionResult GetProgress(Guid taskId)
        {
            try
            {
                if (!_tasks.ContainsKey(taskId))
                {
                    return Error("Не удалось получить прогресс процесса");
                }
                var taskProgress = _tasks[taskId];
                // A finished or failed entry is removed on the first poll that sees it, but this
                // reply still uses the local reference; a later poll with the same id gets the
                // unknown-id error above.
                if (taskProgress.Progress >= 100 || taskProgress.IsError)
                {
                    _tasks.Remove(taskId);
                }
                if (taskProgress.IsError)
                {
                    return Error(new
                    {
                        progress = taskProgress.Progress,
                        message = taskProgress.Result,
                        logs = taskProgress.MessageLog
                    });
                }

                return Success(new
                {
                    progress = taskProgress.Progress,
                    message = taskProgress.Result,
                    logs = taskProgress.MessageLog
                });
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Lets the page ask, before uploading, whether an unfinished import of a kind is running,
        /// optionally for one area. Span and delphiDb count as one kind and are matched by exact
        /// name, while other types compare case-insensitively.
        /// </summary>
        [HttpGet]
        public ActionResult AllowImport(string typeImport, Guid? areaId)
        {
            TaskProgress anotherTask = null;
            if (typeImport == "delphiDb" || typeImport == "span")
            {
                // A null areaId matches tasks in every area; with an areaId, only tasks whose
                // AreaID equals it count.
                anotherTask = _tasks.Values.FirstOrDefault(x => (x.Type == "span" || x.Type == "delphiDb") && (areaId == null || (x.AreaID == areaId)) && x.Progress < 100 && !x.IsError);
            }
            else
            {
                anotherTask = _tasks.Values.FirstOrDefault(x => x.Type.ToLower() == typeImport.ToLower() && (areaId == null || (x.AreaID == areaId)) && x.Progress < 100 && !x.IsError);
            }
            if (anotherTask != null)
            {
                // On a conflict the reply carries only the running task's percentage as text, e.g.
                // "42".
                return Error(anotherTask.Progress.ToString() ?? "");
            }
            return Success();
        }

        [HttpGet]
        public ActionResult GetActualTypeIgnoreImport()
        {
            try
            {
                // EnumHelper.GetListParam returns an int-keyed map of display texts, which is
                // turned into list items after a -1 "Все" (all) entry.
                var types = EnumHelper.GetListParam<ETypeIgnore>();
                var result = new List<ListItem<int>>
                {
                    new ListItem<int>(-1, "Все")
                };
                foreach (var id in types.Keys)
                {
                    result.Add(new ListItem<int>(id, types[id]));
                }
                // The sort includes the -1 entry, so its place in the list follows its text and
                // not its insertion first.
                return Success(result.OrderBy(x => x.Text));
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }
        [HttpGet]
        public ActionResult GetActualTypeImport()
        {
            try
            {
                // Same pattern for ETypeImport, with no "all" entry.
                var types = EnumHelper.GetListParam<ETypeImport>();
                var result = new List<ListItem<int>>();
                foreach (var id in types.Keys)
                {
                    result.Add(new ListItem<int>(id, types[id]));
                }
                return Success(result.OrderBy(x => x.Text));
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        [HttpGet]
        public ActionResult GetActualResultImport()
        {
            try
            {
                // Same pattern for EResultImport.
                var results = EnumHelper.GetListParam<SYVIRO.Models.Enums.EResultImport>();
                var result = new List<ListItem<int>>();
                foreach (var id in results.Keys)
                {
                    result.Add(new ListItem<int>(id, results[id]));
                }
                return Success(result.OrderBy(x => x.Text));
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Runs when an import reports through its Progress&lt;TaskProgress&gt;. It looks the task
        /// up by the reported TaskID, ignores ids that GetProgress has already removed, and copies
        /// only Progress, leaving IsError, Result and MessageLog as they are on the registered
        /// object.
        /// </summary>
        private void Progress_ProgressChanged(object sender, TaskProgress e)
        {
            if(!_tasks.TryGetValue(e.TaskID, out var task))
            {
                return;
            }
            task.Progress = e.Progress;
        }
    }
}
