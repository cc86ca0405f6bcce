/*
 * Builds downloadable Excel reports for the line calculations: span and line summaries, long-term
 * and emergency current tables (ДТН) for wires and lines, an extended line report, currents by
 * weather condition, terminal equipment and overload currents. Each report action gets its data
 * from the memory cache or, for the span and line reports, by running the calculation again
 * through a CalculationController. It then fills a workbook from a template under the web root, or
 * a blank one, and saves it to a per-user ExcelFiles folder. It returns that file by a virtual
 * path that points to the same place. Rich-text current cells in the terminal report are written
 * by FillCurrentRow and FillCurrentCells, and FillCurrentRow calls FillCurrentCells once for each
 * group.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Hosting;
using SYVIRO.Models;
using Microsoft.EntityFrameworkCore;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using SYVIRO.Models.CalcViewModels;
using GlobalLibrary;
using Microsoft.Extensions.Caching.Memory;
using System.Drawing;
using MvlHelper;
using MVL.Helpers;
using SYVIRO.Calculate.Models.ApiModels;
using SYVIRO.Data.Attributes;
using SYVIRO.Calculate.Models;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;

namespace SYVIRO.Controllers
{
    /// <summary>
    /// Every report action follows the same order. It resolves the data, builds the target path
    /// WebRootPath/ExcelFiles/&lt;user id&gt;/&lt;name&gt; and creates the folder if needed. It
    /// deletes any earlier file with that name, fills and saves the package, and returns
    /// File("~/ExcelFiles/&lt;user id&gt;/&lt;name&gt;"). Any exception thrown inside an action is
    /// logged synchronously, and the action then returns null instead of a file.
    /// </summary>
    public class ExcelController : BaseController
    {
        /// <summary>
        /// The em dash as a string constant. FillCurrentCells writes the same dash as a literal
        /// into cells that have no data.
        /// </summary>
        private const string _longDashChar = "—";
        /// <summary>
        /// Template folder relative to the web root. The actions combine it with WebRootPath and a
        /// template file name such as "SpanReport.xlsx".
        /// </summary>
        private static string _pathToTemplate = "template/Excel/";

        /// <summary>
        /// All dependencies go to the base class. The report actions later pass the same context,
        /// service provider, cache and user manager on to a CalculationController, so a
        /// recalculation works on the same database context and cache.
        /// </summary>
        public ExcelController(MVLContext context,
                               IServiceProvider service,
                               IMemoryCache cache,
                               IHostingEnvironment hosting,
                               Microsoft.AspNetCore.Identity.UserManager<ApplicationUser> userManager)
            : base(context, service, cache, hosting, userManager)
        { }

        #region Excel
        /// <summary>
        /// Скачивание краткого отчета по пролету
        /// </summary>
        [DeleteFile]
        public ActionResult GetSpanReport(Guid spanId, bool isUsedAltitude)
        {
            FileInfo resFile = null;

            try
            {
                // Verdict flag for the bottom row of the span report. It starts from the span's
                // own IsGoodCondition, and the ground and barrier checks below can only switch it
                // to false.
                bool resGoodConditions = true;
                string userName = string.Empty;

                // Needs the name-identifier claim. If the user has none, FindFirst gives null,
                // reading Value throws, and the catch block answers with null.
                if (User.FindFirst(@"http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier").Value.IsNotNull())
                    userName = User.Identity.Name;

                SpanCalcView resSpan = new SpanCalcView();

                // Looks up a cached span result under spanId followed by the user id, for example
                // "<span guid><user guid>". On a miss, or on a null entry, the span is
                // recalculated with the same isUsedAltitude flag.
                if (!_cache.TryGetValue(spanId.ToString() + UserProvider.GetUserID, out resSpan) || resSpan.IsNull())
                {
                    CalculationController controller = new CalculationController(_db, _serviceProvider, _cache, null, _userManager);
                    // A controller created with new has no request context of its own. Sharing
                    // this controller's context gives the calculation the same user and
                    // HttpContext.
                    controller.ControllerContext = ControllerContext;
                    resSpan = controller.GetCalculatedSpan(spanId, isUsedAltitude);
                }

                // Include loads the Line navigation so its names are available below. If no span
                // has resSpan.ID, FirstOrDefault gives null, the .Line access throws and the catch
                // block handles it.
                var line = _db.Spans.Include(x => x.Line).FirstOrDefault(x => x.Id == resSpan.ID).Line;

                var res = resSpan.BaseSpan;
                var wire = res.Wire;

                string webroot = _hostingEnvironment.WebRootPath;
                string templateFileName = "SpanReport.xlsx";
                // The file name is built from the support numbers and the line endpoints, for
                // example "Пролет 12 - 13 линия A - B.xlsx", then passed through
                // FileHelper.RefineFileName. The same refined name is used both on disk and in the
                // returned virtual path.
                string resFileName = FileHelper.RefineFileName($"Пролет {res.NumberSupport1} - {res.NumberSupport2} линия {line.NameFrom} - {line.NameTo}.xlsx");

                FileInfo templateFile = new FileInfo(Path.Combine(webroot, _pathToTemplate, templateFileName));

                // One folder per user under ExcelFiles keeps one user's reports apart from
                // another's when file names match. The folder is created on first use.
                string pathToResult = Path.Combine(webroot, "ExcelFiles", UserProvider.GetUserID.ToString() ?? "");
                DirectoryInfo dir = new DirectoryInfo(pathToResult);
                if (!dir.Exists)
                    dir.Create();

                string pathToTemplateFile = Path.Combine(pathToResult, resFileName);
                resFile = new FileInfo(pathToTemplateFile);

                if (!templateFile.Exists)
                    throw new Exception("Не найден шаблон документа");

                // An earlier report with the same name is deleted before the package is created,
                // so the new file is built only from the template.
                if (resFile.Exists)
                    resFile.Delete();

                // Sag text: if the wire temperature that keeps ground clearance is above Tmd, the
                // cell shows Const.MaxText. Otherwise it shows the temperature with two decimals,
                // so 74.456 becomes "74.46".
                string resSag = resSpan.TemperWireToGround > resSpan.Tmd ? Const.MaxText : resSpan.TemperWireToGround.ToString("0.00");
                // Barrier current text: if ItoBarrier exceeds Imd, the cell shows Const.MaxText.
                // Otherwise the value is rounded to a whole number with the "0." format, so 812.6
                // becomes "813".
                string resH = resSpan.ItoBarrier > resSpan.Imd ? Const.MaxText : resSpan.ItoBarrier.ToString("0.");
                string classCell = "row-danger";
                string classTension = resSpan.Sigm0 > resSpan.AllowableVoltage ? classCell : string.Empty;
                string classMaxTension = resSpan.Tj > resSpan.AllowableMaxVoltage ? classCell : string.Empty;

                resGoodConditions = resSpan.IsGoodCondition;

                TypeAirPolution airPolution = null;
                // Maps the calculation's air-type enum to a guide record in TypeAirPolutions. Any
                // value not listed, like NotInclude itself, falls back to the NotInclude record.
                // Row 6 reads SortNumber from the record, so a matching record must exist.
                switch (res.Condition.TypeAirPolution)
                {
                    case SYVIRO.Calculate.Enums.ETypeAir.Dirty:
                        airPolution = _db.TypeAirPolutions.FirstOrDefault(x => x.Id == MvlHelper.GuideHelper.TypeAir.Dirty);
                        break;
                    case SYVIRO.Calculate.Enums.ETypeAir.Sunny:
                        airPolution = _db.TypeAirPolutions.FirstOrDefault(x => x.Id == MvlHelper.GuideHelper.TypeAir.Sunny);
                        break;
                    case SYVIRO.Calculate.Enums.ETypeAir.Polluted:
                        airPolution = _db.TypeAirPolutions.FirstOrDefault(x => x.Id == MvlHelper.GuideHelper.TypeAir.Polluted);
                        break;
                    case SYVIRO.Calculate.Enums.ETypeAir.NotInclude:
                        airPolution = _db.TypeAirPolutions.FirstOrDefault(x => x.Id == MvlHelper.GuideHelper.TypeAir.NotInclude);
                        break;
                    default:
                        airPolution = _db.TypeAirPolutions.FirstOrDefault(x => x.Id == MvlHelper.GuideHelper.TypeAir.NotInclude);
                        break;
                }

                // Creates the result workbook at resFile as a copy of the template. Nothing is
                // written to disk until package.Save() runs.
                using (var package = new ExcelPackage(resFile, templateFile))
                {
                    var workbook = package.Workbook;
                    // The first worksheet of the template is renamed to "Отчет" and receives all
                    // values. The cell addresses below are fixed positions in that template's
                    // layout.
                    workbook.Worksheets[1].Name = "Отчет";

                    var worksheet = workbook.Worksheets[1];

                    // Title cell B1: support numbers plus the line's Name, or "NameFrom - NameTo"
                    // when Name is empty.
                    worksheet.Cells[1, 2].Value = $"{res.NumberSupport1} - {res.NumberSupport2} линия {(line.Name.IsEmpty() ? $"{line.NameFrom} - {line.NameTo}" : line.Name)}";

                    // Rows 3 to 8 and row 12 of column B hold the input weather and load
                    // conditions as text: air temperature, wind speed and direction, pollution
                    // sort number, wall ice, specific weight of ice and the given current.
                    worksheet.Cells[3, 2].Value = res.Condition.AirTemperature.ToString() ?? string.Empty;
                    worksheet.Cells[4, 2].Value = res.Condition.WindSpeed.ToString() ?? string.Empty;
                    worksheet.Cells[5, 2].Value = res.Condition.WindDirection.ToString() ?? string.Empty;
                    worksheet.Cells[6, 2].Value = airPolution.SortNumber.ToString() ?? string.Empty;
                    worksheet.Cells[7, 2].Value = res.Condition.WallIce.ToString() ?? string.Empty;
                    worksheet.Cells[8, 2].Value = res.Condition.SpecificWeightIce.ToString() ?? string.Empty;
                    worksheet.Cells[12, 2].Value = res.Condition.TheCurent.ToString() ?? string.Empty;

                    // Row 12 holds the current figures: C is Imd rounded to whole amps, D is Imdd,
                    // and E is the barrier current text. B13 gets the raw Tpro first and is then
                    // overwritten with two-decimal text on the next row.
                    worksheet.Cells["B13"].Value = resSpan.Tpro;
                    worksheet.Cells[12, 3].Value = resSpan.Imd.ToString("0.");
                    worksheet.Cells[12, 5].Value = resH;
                    worksheet.Cells[12, 4].Value = resSpan.Imdd;

                    // Row 13 holds the temperature figures as two-decimal text: Tpro, Tmd, PTmdd
                    // and the sag temperature text computed above.
                    worksheet.Cells[13, 2].Value = resSpan.Tpro.ToString("0.00");
                    worksheet.Cells[13, 3].Value = resSpan.Tmd.ToString("0.00");
                    worksheet.Cells[13, 4].Value = resSpan.PTmdd.ToString("0.00");
                    worksheet.Cells[13, 5].Value = resSag;
                    // Rows 16 to 19 pair each calculated value in column B with its allowed value
                    // in column C: tension Sigm0, maximum tension Tj, maximum sag (with no allowed
                    // value, shown as " - ") and minimum height above ground.
                    worksheet.Cells[16, 2].Value = resSpan.Sigm0.ToString("0.00");
                    worksheet.Cells[16, 3].Value = resSpan.AllowableVoltage.ToString("0.00");
                    worksheet.Cells[17, 2].Value = resSpan.Tj.ToString("0.00");
                    worksheet.Cells[17, 3].Value = resSpan.AllowableMaxVoltage.ToString("0.00");
                    worksheet.Cells[18, 2].Value = resSpan.SagMax.ToString("0.00");
                    worksheet.Cells[18, 3].Value = " - ";
                    worksheet.Cells[19, 2].Value = resSpan.HgroundMin.ToString("0.00");
                    worksheet.Cells[19, 3].Value = resSpan.AllowableDistanceGround.ToString("0.00");

                    // Ground clearance check: a minimum height below the allowed distance marks
                    // both row-19 cells red and turns the verdict to "cannot work". For example,
                    // HgroundMin 5.8 against 6.0 fails.
                    if (resSpan.HgroundMin < resSpan.AllowableDistanceGround)
                    {
                        resGoodConditions = false;
                        worksheet.Cells[19, 2].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                        worksheet.Cells[19, 2].Style.Fill.BackgroundColor.SetColor(Color.Red);
                        worksheet.Cells[19, 3].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                        worksheet.Cells[19, 3].Style.Fill.BackgroundColor.SetColor(Color.Red);
                    }

                    // Barrier rows start at row 22 of the template and are numbered from 1 in
                    // column A. After the loop, i points at the first row after the last barrier.
                    int i = 22;
                    int countBarrier = 1;

                    foreach (var item in resSpan.Barriers)
                    {
                        // Null Itp or Tdp shows " - ". A value below the span's Imd (for current)
                        // or Tmd (for temperature) is printed with two decimals. Anything else
                        // shows Const.MaxText. For example, Itp 450 with Imd 600 gives "450.00",
                        // and Itp 700 gives Const.MaxText.
                        string barrierCurrent = item.Itp == null ? " - " : (item.Itp < resSpan.Imd) ? item.Itp.Value.ToString("0.00") : Const.MaxText;
                        string barrierTemperature = item.Tdp == null ? " - " : (item.Tdp < resSpan.Tmd) ? item.Tdp.Value.ToString("0.00") : Const.MaxText;

                        // Inserts one blank row at the index of the sheet's current last used row,
                        // pushing that row and everything below it down by one. This grows the
                        // sheet by one row for each barrier.
                        worksheet.InsertRow(worksheet.Dimension.Rows, 1);
                        worksheet.Cells[i, 2].Value = item.Hgbar;
                        worksheet.Cells[i, 4].Value = barrierCurrent;
                        worksheet.Cells[i, 5].Value = barrierTemperature;
                        worksheet.Cells[i, 1].Value = countBarrier;
                        worksheet.Cells[i, 3].Value = item.AllowableDistanceBarrier == null ? " - " : item.AllowableDistanceBarrier.Value.ToString("0.00");

                        // A barrier fails only when it has an allowed distance and its height
                        // Hgbar is below it. Failing cells B and C turn red and the verdict
                        // becomes false. Barriers with no allowed distance are never marked.
                        if (item.AllowableDistanceBarrier != null && item.Hgbar < item.AllowableDistanceBarrier)
                        {
                            resGoodConditions = false;
                            worksheet.Cells[i, 2].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                            worksheet.Cells[i, 2].Style.Fill.BackgroundColor.SetColor(Color.Red);
                            worksheet.Cells[i, 3].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                            worksheet.Cells[i, 3].Style.Fill.BackgroundColor.SetColor(Color.Red);
                        }

                        countBarrier++;
                        i++;
                    }

                    // Row i is the row after the last barrier, or row 22 when there are no
                    // barriers. It gets a taller row and the bold verdict text in column A.
                    worksheet.Row(i).Height = 30;

                    // The standard style covers the fixed block A1:E23, whatever the number of
                    // barrier rows. Font, alignment and borders there are replaced by the helper's
                    // settings.
                    AddStandartStyle(worksheet.Cells[1, 1, 23, 5]);

                    worksheet.Cells[i, 1].Style.Font.Bold = true;

                    // Green "can work under the given conditions" when no check failed, otherwise
                    // red "cannot work".
                    if (resGoodConditions)
                    {
                        worksheet.Cells[i, 1].Value = "Работать при заданных условиях можно";
                        worksheet.Cells[i, 1].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                        worksheet.Cells[i, 1].Style.Fill.BackgroundColor.SetColor(Color.Green);
                    }
                    else
                    {
                        worksheet.Cells[i, 1].Value = "Работать при заданных условиях нельзя";
                        worksheet.Cells[i, 1].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                        worksheet.Cells[i, 1].Style.Fill.BackgroundColor.SetColor(Color.Red);
                    }

                    package.Save();
                }

                // The "~/" virtual path resolves against the web root, so it points to the same
                // file that was just saved under WebRootPath/ExcelFiles/<user id>.
                return File(@"~/ExcelFiles/" + UserProvider.GetUserID.ToString() + @"/" + resFileName, "application/vnd.ms-excel", resFileName);
            }
            catch (Exception ex)
            {
                // The log call is blocked on until it finishes. The action then returns null
                // instead of a file result.
                Logger.AddLogAsync(ex).GetAwaiter().GetResult();
                return null;
            }
        }

        /// <summary>
        /// Скачивание краткого отчета по линии
        /// </summary>
        [DeleteFile]
        public ActionResult GetLineReport(Guid lineId, bool isUsedAltitude)
        {
            FileInfo resFile = null;

            try
            {
                string userName = string.Empty;

                if (User.FindFirst(@"http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier").Value.IsNotNull())
                    userName = User.Identity.Name;

                // Spans are included with the line. A missing line is only logged here. The method
                // then goes on, and the first use of currentLine's names throws into the catch
                // block.
                var currentLine = _db.Lines.Include(x => x.Spans).FirstOrDefault(x => x.Id == lineId);

                if (currentLine.IsNull())
                    Logger.AddLogAsync(new Exception("Линия не найдена в базе")).GetAwaiter().GetResult();

                LineCalcView resLine = null;

                // The cache key here is lineId followed by the user id text. On a miss the whole
                // line is recalculated with the given isUsedAltitude flag.
                if (!_cache.TryGetValue(lineId.ToString() + UserProvider.GetUserID.ToString(), out resLine) || resLine.IsNull())
                {
                    CalculationController calcController =
                        new CalculationController(_db, _serviceProvider, _cache, null, _userManager);
                    calcController.ControllerContext = ControllerContext;
                    resLine = calcController.GetCalculatedLine(lineId, isUsedAltitude);
                }

                string webroot = _hostingEnvironment.WebRootPath;
                string templateFileName = "LineReport.xlsx";
                string resFileName = FileHelper.RefineFileName($"Линия {currentLine.NameFrom} - {currentLine.NameTo}.xlsx");

                FileInfo templateFile = new FileInfo(Path.Combine(webroot, _pathToTemplate, templateFileName));

                string pathToResult = Path.Combine(webroot, "ExcelFiles", UserProvider.GetUserID.ToString() ?? "");
                DirectoryInfo dir = new DirectoryInfo(pathToResult);
                if (!dir.Exists)
                    dir.Create();

                string pathToTemplateFile = Path.Combine(pathToResult, resFileName);
                resFile = new FileInfo(pathToTemplateFile);

                if (!templateFile.Exists)
                    throw new Exception("Не найден шаблон документа");

                if (resFile.Exists)
                    resFile.Delete();

                using (var package = new ExcelPackage(resFile, templateFile))
                {
                    var workbook = package.Workbook;
                    workbook.Worksheets[1].Name = "Отчет";

                    var worksheet = workbook.Worksheets[1];

                    // Span rows start at row 4, below the template's title and header rows. There
                    // is one row per calculated span, in the order of SpanCalcViews.
                    int row = 4;

                    worksheet.Cells[1, 2].Value = currentLine.Name.IsEmpty() ? $"{currentLine.NameFrom} - {currentLine.NameTo}" : currentLine.Name;

                    foreach (var res in resLine.SpanCalcViews)
                    {
                        ICalcBarrier barrier = null;

                        string barrierCurrent = "-";
                        var currentBarrier = res.ItoBarrier;

                        // When the span names a governing barrier (BarrierMinID not empty), column
                        // O shows that barrier's height. Otherwise it shows "-". The barrier must
                        // be present in res.Barriers, because its Hgbar is read without a null
                        // check.
                        if (res.BarrierMinID != Guid.Empty)
                        {
                            barrier = res.Barriers.FirstOrDefault(x => x.ID == res.BarrierMinID);
                            barrierCurrent = barrier.Hgbar.ToString("0.00");
                        }

                        // Columns A to Q: support numbers, air temperature, wind speed and
                        // direction, pollution type, given current, Imd and Imdd (one decimal),
                        // barrier current, Tpro, the two tensions, maximum sag, minimum ground
                        // height, barrier height, then the ground and barrier temperature texts.
                        worksheet.Cells[row, 1].Value = res.BaseSpan.NumberSupport1 + " - " + res.BaseSpan.NumberSupport2;
                        worksheet.Cells[row, 2].Value = res.BaseSpan.Condition.AirTemperature.ToString();
                        worksheet.Cells[row, 3].Value = res.BaseSpan.Condition.WindSpeed.ToString();
                        worksheet.Cells[row, 4].Value = res.BaseSpan.Condition.WindDirection.ToString();
                        worksheet.Cells[row, 5].Value = res.TypeAirPolutionName.ToString();
                        worksheet.Cells[row, 6].Value = res.BaseSpan.Condition.TheCurent.ToString();
                        worksheet.Cells[row, 7].Value = res.Imd.ToString("0.0");
                        worksheet.Cells[row, 8].Value = res.Imdd.ToString("0.0");
                        // The barrier current and the two temperature columns come from the span
                        // view's own text helpers, called with a one-decimal format.
                        worksheet.Cells[row, 9].Value = res.TextHabaritCurrent("0.0");
                        worksheet.Cells[row, 10].Value = res.Tpro.ToString("0.0");
                        worksheet.Cells[row, 11].Value = res.Sigm0.ToString("0.00");
                        worksheet.Cells[row, 12].Value = res.Tj.ToString("0.00");
                        worksheet.Cells[row, 13].Value = res.SagMax.ToString("0.00");
                        worksheet.Cells[row, 14].Value = res.HgroundMin.ToString("0.00");
                        worksheet.Cells[row, 15].Value = barrierCurrent;
                        worksheet.Cells[row, 16].Value = res.TextGroundTemperature("0.0");
                        worksheet.Cells[row, 17].Value = res.TextBarrierTemperature("0.0");

                        // A span that fails its checks is filled across all 17 columns with the
                        // red colour "#eb4034". Passing spans keep the template fill.
                        if (!res.IsGoodCondition)
                        {
                            worksheet.Cells[row, 1, row, 17].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                            worksheet.Cells[row, 1, row, 17].Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#eb4034"));
                        }

                        row++;
                    }

                    // row-- passes the current value and only then decrements it. With two spans
                    // (rows 4 and 5), row is 6, so the style range is A1:Q6, one row past the last
                    // span.
                    AddStandartStyle(worksheet.Cells[1, 1, row--, 17]);

                    package.Save();
                }

                return File(@"~/ExcelFiles/" + UserProvider.GetUserID.ToString() + @"/" + resFileName, "application/vnd.ms-excel", resFileName);
            }
            catch (Exception ex)
            {
                Logger.AddLogAsync(ex).GetAwaiter().GetResult();

                return null;
            }
        }

        /// <summary>
        /// Скачивание отчета по длительно и аварийно допустимого тока провода(-ов)
        /// </summary>
        [DeleteFile]
        public ActionResult GetWireDtnReport(Guid? wireId)
        {
            FileInfo resFile = null;

            try
            {
                string resFileName = string.Empty;

                // With a wire id the file is named after that wire. With a null or empty id the
                // report covers every wire and is named "Все провода".
                if (wireId != null && wireId != Guid.Empty)
                {
                    var wire = _db.Wires.FirstOrDefault(x => x.Id == wireId);

                    if (wire.IsNull())
                        throw new Exception("Провод не найден в базе");

                    resFileName = wire.Name;
                }
                else
                    resFileName = "Все провода";

                WireDtnCalcView wireDtnCalcView = null;
                // The key must match exactly: "GetCalculatedWireDtn_<wire id or empty Guid>_<user
                // id>". If there is no entry, an exception is thrown and the action returns null
                // through the catch block.
                if (!_cache.TryGetValue<WireDtnCalcView>($"GetCalculatedWireDtn_{wireId ?? Guid.Empty}_{UserProvider.GetUserID}", out wireDtnCalcView) || wireDtnCalcView.IsNull())
                    throw new Exception("Отчет не найден");

                // The file is named "ДТН-<wire name>.xlsx". Only the refined name is used on disk
                // and in the returned path.
                string fileName = $"ДТН-{resFileName}.xlsx";
                string fileName2 = FileHelper.RefineFileName(fileName);

                string webRootPath = _hostingEnvironment.WebRootPath;

                string newPathToFile = Path.Combine(webRootPath, "ExcelFiles", UserProvider.GetUserID.ToString() ?? "");
                DirectoryInfo dir = new DirectoryInfo(newPathToFile);
                if (!dir.Exists)
                    dir.Create();

                string pathToFile = Path.Combine(newPathToFile, fileName2);
                resFile = new FileInfo(pathToFile);

                if (resFile.Exists)
                    resFile.Delete();

                // step is the number of temperature captions. It sets the table width to 3 + step
                // columns, for example 5 captions give columns A to H.
                var step = wireDtnCalcView.Captions.Count;

                // No template is used here: the package starts empty at resFile, and the sheet
                // "ДТН" is added and laid out entirely in code.
                using (ExcelPackage xlPackage = new ExcelPackage(resFile))
                {
                    // Set some properties of the Excel document
                    xlPackage.Workbook.Properties.Author = "МВЛ";
                    xlPackage.Workbook.Properties.Title = "Расчет длительного и аварийного тока провода(-ов) для наихудших условий и расположений";
                    xlPackage.Workbook.Properties.Created = DateTime.Now;

                    // Create the WorkSheet
                    ExcelWorksheet worksheet = xlPackage.Workbook.Worksheets.Add("ДТН");

                    // set some default font stuff
                    worksheet.Cells.Style.Font.Size = 11; //Default font size for whole sheet
                    worksheet.Cells.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                    worksheet.Cells.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                    worksheet.Cells.Style.Border.BorderAround(ExcelBorderStyle.Thin);
                    worksheet.Cells.Style.WrapText = false;

                    // SET HEADERS
                    // Column Widths
                    worksheet.Column(1).Width = 5;
                    worksheet.Column(2).Width = 20;
                    worksheet.Column(3).Width = 50;

                    // Rows 1 to 3 across the full width are bold. Rows 2 and 3 form the grey
                    // header band with a medium outer border and centred text.
                    worksheet.Cells[1, 1, 3, 3 + step].Style.Font.Bold = true;
                    var greyFill = ColorTranslator.FromHtml("#d3d3d3");
                    worksheet.Cells[2, 1, 3, 3 + step].Style.Font.Bold = true;
                    worksheet.Cells[2, 1, 3, 3 + step].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                    worksheet.Cells[2, 1, 3, 3 + step].Style.Fill.BackgroundColor.SetColor(greyFill);
                    worksheet.Cells[2, 1, 3, 3 + step].Style.Border.BorderAround(ExcelBorderStyle.Medium);
                    worksheet.Cells[2, 1, 3, 3 + step].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                    // Populate Header Data/Titles
                    worksheet.Cells[1, 1, 1, 3 + step].Merge = true;
                    worksheet.Cells[1, 1, 1, 3 + step].Style.Font.Size = 12;
                    worksheet.Cells[1, 1, 1, 3 + step].Value = "Расчет длительного и аварийного тока провода(-ов) для наихудших условий и расположений";

                    // The first three headers ("№", wire mark, allowed current) each merge rows 2
                    // and 3 of one column, so they sit beside the two-level temperature header.
                    worksheet.Cells[2, 1, 3, 1].Merge = true;
                    worksheet.Cells[2, 1, 3, 1].Value = "№";
                    worksheet.Cells[2, 1, 3, 1].Style.Border.BorderAround(ExcelBorderStyle.Thin);

                    worksheet.Cells[2, 2, 3, 2].Merge = true;
                    worksheet.Cells[2, 2, 3, 2].Value = "Марка провода";
                    worksheet.Cells[2, 2, 3, 2].Style.Border.BorderAround(ExcelBorderStyle.Thin);

                    worksheet.Cells[2, 3, 3, 3].Merge = true;
                    worksheet.Cells[2, 3, 3, 3].Value = "Допустимый ток";
                    worksheet.Cells[2, 3, 3, 3].Style.Border.BorderAround(ExcelBorderStyle.Thin);

                    // Row 3 gets one caption per temperature, from column D onward, and each of
                    // those columns is set 10 wide.
                    for (int i = 0; i < wireDtnCalcView.Captions.Count; i++)
                    {
                        worksheet.Cells[3, 4 + i].Value = wireDtnCalcView.Captions[i];
                        worksheet.Cells[3, 4 + i].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                        worksheet.Cells[3, 4 + i].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        worksheet.Column(4 + i).Width = 10;
                    }

                    // Row 2 above the captions is merged from D to the last column under one
                    // "ambient air temperature" heading.
                    worksheet.Cells[2, 4, 2, 3 + step].Merge = true;
                    worksheet.Cells[2, 4, 2, 3 + step].Value = "Температура окружающего воздуха, град. С";
                    worksheet.Cells[2, 4, 2, 3 + step].Style.Border.BorderAround(ExcelBorderStyle.Thin);

                    // Body rows start at row 4. Each wire takes one row per entry in DtnCalcs, and
                    // tempRow remembers where that wire's block begins.
                    int currentRow = 4;
                    for (int count = 0; count < wireDtnCalcView.WireCalcs.Count; count++)
                    {
                        var currentWireDtnCalc = wireDtnCalcView.WireCalcs[count];
                        var tempRow = currentRow;

                        // Column C names the calculation type. Its Values fill columns D onward in
                        // caption order, formatted as whole numbers.
                        for (int i = 0; i < currentWireDtnCalc.DtnCalcs.Count; i++)
                        {
                            worksheet.Cells[currentRow, 3].Value = currentWireDtnCalc.DtnCalcs[i].CalcTypeName;
                            worksheet.Cells[currentRow, 3].Style.Border.BorderAround(ExcelBorderStyle.Thin);

                            for (int j = 0; j < currentWireDtnCalc.DtnCalcs[i].Values.Count; j++)
                            {
                                worksheet.Cells[currentRow, 4 + j].Value = currentWireDtnCalc.DtnCalcs[i].Values[j];
                                worksheet.Cells[currentRow, 4 + j].Style.Numberformat.Format = "0";
                                worksheet.Cells[currentRow, 4 + j].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                worksheet.Cells[currentRow, 4 + j].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                            }

                            currentRow++;
                        }

                        // Columns A and B are merged over the wire's rows and hold its sequence
                        // number and name. For example, a wire with two calculations starting at
                        // row 4 gets A4:A5 with the value 1.
                        worksheet.Cells[tempRow, 1, currentRow - 1, 1].Merge = true;
                        worksheet.Cells[tempRow, 1, currentRow - 1, 1].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                        worksheet.Cells[tempRow, 1, currentRow - 1, 1].Value = count + 1;

                        worksheet.Cells[tempRow, 2, currentRow - 1, 2].Merge = true;
                        worksheet.Cells[tempRow, 2, currentRow - 1, 2].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                        worksheet.Cells[tempRow, 2, currentRow - 1, 2].Value = currentWireDtnCalc.WireName; 
                    }

                    xlPackage.Save();
                }

                return File(@"~/ExcelFiles/" + UserProvider.GetUserID.ToString() + @"/" + fileName2, "application/vnd.ms-excel", fileName2);
            }
            catch (Exception ex)
            {
                Logger.AddLogAsync(ex).GetAwaiter().GetResult();
                return null;
            }
        }

        /// <summary>
        /// Скачивание отчета по длительно и аварийно допустимого тока линии(-ий)
        /// </summary>
        [DeleteFile]
        public ActionResult GetLineDtnReport(Guid? lineId, Guid? spanId)
        {
            FileInfo resFile = null;

            try
            {
                string resFileName = string.Empty;

                // With a line id the line must exist and its Name is used in the file name and
                // title. Without one, resFileName stays empty, giving "ДТН-.xlsx" and an empty
                // name in the title quotes.
                if (lineId != null && lineId != Guid.Empty)
                {
                    var line = _db.Lines.FirstOrDefault(x => x.Id == lineId);

                    if (line.IsNull())
                        throw new Exception("Линия не найдена в базе");

                    resFileName = line.Name;
                }

                LineDtnCalcView lineDtnCalcView = null;
                // The key is "GetViewCalcLineDtn_<line id>_<span id or empty Guid>_<user id>". A
                // null lineId is formatted as empty text inside the key.
                if (!_cache.TryGetValue<LineDtnCalcView>($"GetViewCalcLineDtn_{lineId}_{spanId ?? Guid.Empty}_{UserProvider.GetUserID.ToString()}", out lineDtnCalcView) || lineDtnCalcView.IsNull())
                    throw new Exception("Отчет не найден");

                string fileName = $"ДТН-{resFileName}.xlsx";
                string fileName2 = FileHelper.RefineFileName(fileName);

                string webRootPath = _hostingEnvironment.WebRootPath;

                string newPathToFile = Path.Combine(webRootPath, "ExcelFiles", UserProvider.GetUserID.ToString() ?? "");
                DirectoryInfo dir = new DirectoryInfo(newPathToFile);
                if (!dir.Exists)
                    dir.Create();

                string pathToFile = Path.Combine(newPathToFile, fileName2);
                resFile = new FileInfo(pathToFile);

                if (resFile.Exists)
                    resFile.Delete();

                // step is the number of calculations, one column each. The table spans columns A
                // to 3 + step, and the last column holds the interpolation note.
                var step = lineDtnCalcView.Calcs.Count;

                using (ExcelPackage xlPackage = new ExcelPackage(resFile))
                {
                    // Set some properties of the Excel document
                    xlPackage.Workbook.Properties.Author = "МВЛ";
                    xlPackage.Workbook.Properties.Title = "Допустимая токовая нагрузка линий электропередачи в зависимости от температуры наружного воздуха";
                    xlPackage.Workbook.Properties.Created = DateTime.Now;

                    // Create the WorkSheet
                    ExcelWorksheet worksheet = xlPackage.Workbook.Worksheets.Add("ДТН");

                    // set some default font stuff
                    worksheet.Cells.Style.Font.Size = 11; //Default font size for whole sheet
                    worksheet.Cells.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                    worksheet.Cells.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                    worksheet.Cells.Style.Border.BorderAround(ExcelBorderStyle.Thin);
                    worksheet.Cells.Style.WrapText = false;

                    // SET HEADERS
                    var greyFill = ColorTranslator.FromHtml("#d3d3d3");
                    // Column Widths
                    worksheet.Column(1).Width = 5;
                    worksheet.Column(2).Width = 15;

                    // Only row 2 is the grey header band. Row 1 is the bold merged title, and row
                    // 3 holds plain column numbers.
                    worksheet.Cells[1, 1, 2, 3 + step].Style.Font.Bold = true;
                    worksheet.Cells[2, 1, 2, 3 + step].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                    worksheet.Cells[2, 1, 2, 3 + step].Style.Fill.BackgroundColor.SetColor(greyFill);
                    worksheet.Cells[2, 1, 2, 3 + step].Style.Border.BorderAround(ExcelBorderStyle.Medium);
                    worksheet.Cells[2, 1, 2, 3 + step].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                    // Populate Header Data/Titles
                    worksheet.Cells[1, 1, 1, 3 + step].Merge = true;
                    worksheet.Cells[1, 1, 1, 3 + step].Style.Font.Size = 12;
                    worksheet.Cells[1, 1, 1, 3 + step].Style.WrapText = true;
                    worksheet.Cells[1, 1, 1, 3 + step].Value = $"Допустимая токовая нагрузка линий электропередачи «{resFileName}» в зависимости от температуры наружного воздуха";

                    worksheet.Cells[2, 1].Value = "№";
                    worksheet.Cells[2, 1].Style.Border.BorderAround(ExcelBorderStyle.Thin);

                    worksheet.Cells[2, 2].Value = "Температура, град. С";
                    worksheet.Cells[2, 2].Style.WrapText = true;
                    worksheet.Cells[2, 2].Style.Border.BorderAround(ExcelBorderStyle.Thin);

                    // Each calculation's name heads one column from C onward. The header wraps,
                    // and the column is set 30 wide.
                    for (int i = 0; i < lineDtnCalcView.Calcs.Count; i++)
                    {
                        worksheet.Cells[2, 3 + i].Value = lineDtnCalcView.Calcs[i].CalcName;
                        worksheet.Cells[2, 3 + i].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                        worksheet.Cells[2, 3 + i].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        worksheet.Cells[2, 3 + i].Style.WrapText = true;
                        worksheet.Column(3 + i).Width = 30;
                    }

                    // The column after the calculations is 70 wide for the long interpolation
                    // heading.
                    worksheet.Column(3 + step).Width = 70;

                    worksheet.Cells[2, 3 + step].Style.WrapText = true;
                    worksheet.Cells[2, 3 + step].Value = "Допустимость интерполяции длительно допустимого и аварийно допустимого тока при промежуточных значениях температуры";
                    worksheet.Cells[2, 3 + step].Style.Border.BorderAround(ExcelBorderStyle.Thin);

                    // Row 3 numbers every column from 1 to 3 + step.
                    for (int i = 1; i <= 3 + step; i++)
                    {
                        worksheet.Cells[3, i].Value = i;
                        worksheet.Cells[3, i].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                    }

                    int curRow = 4;
                    // One body row per temperature caption, starting at row 4, with a running
                    // number in A and the caption in B.
                    for (int i = 0; i < lineDtnCalcView.Captions.Count; i++)
                    {
                        worksheet.Cells[curRow, 1].Value = i + 1;
                        worksheet.Cells[curRow, 1].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                        worksheet.Cells[curRow, 2].Value = lineDtnCalcView.Captions[i];
                        worksheet.Cells[curRow, 2].Style.Border.BorderAround(ExcelBorderStyle.Thin);

                        for (int j = 0; j < lineDtnCalcView.Calcs.Count; j++)
                        {
                            // Values are indexed by caption position, so each calculation's Values
                            // needs at least Captions.Count entries. Otherwise the index is out of
                            // range and the action returns null through the catch block.
                            worksheet.Cells[curRow, 3 + j].Value = lineDtnCalcView.Calcs[j].Values[i];
                            worksheet.Cells[curRow, 3 + j].Style.Numberformat.Format = "0";
                            worksheet.Cells[curRow, 3 + j].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                        }

                        // The last column always reads "Допускается", allowed, for every
                        // temperature row.
                        worksheet.Cells[curRow, 3 + step].Value = "Допускается";
                        worksheet.Cells[curRow, 3 + step].Style.Border.BorderAround(ExcelBorderStyle.Thin);

                        curRow++;
                    }

                    xlPackage.Save();
                }

                return File(@"~/ExcelFiles/" + UserProvider.GetUserID.ToString() + @"/" + fileName2, "application/vnd.ms-excel", fileName2);
            }
            catch (Exception ex)
            {
                Logger.AddLogAsync(ex).GetAwaiter().GetResult();
                return null;
            }
        }

        /// <summary>
        /// Скачивание расширенного отчета по линии
        /// </summary>
        [DeleteFile]
        public ActionResult GetLineReportEx(Guid lineId)
        {
            FileInfo resFile = null;

            try
            {
                string userName = string.Empty;

                if (User.FindFirst(@"http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier").Value.IsNotNull())
                    userName = User.Identity.Name;

                var currentLine = _db.Lines.Include(x => x.Spans).FirstOrDefault(x => x.Id == lineId);

                if (currentLine.IsNull())
                    Logger.AddLogAsync(new Exception("Линия не найдена в базе")).GetAwaiter().GetResult();

                LineCalcViewEx resLine = null;

                // Extended results use their own key: "GetCalculatedLineEx" + line id + user id.
                // On a miss they are recalculated.
                if (!_cache.TryGetValue("GetCalculatedLineEx" + lineId.ToString() + UserProvider.GetUserID.ToString(), out resLine) || resLine.IsNull())
                {
                    CalculationController calcController =
                        new CalculationController(_db, _serviceProvider, _cache, null, _userManager);
                    calcController.ControllerContext = ControllerContext;
                    resLine = calcController.GetCalculatedLineEx(lineId);
                }

                string webroot = _hostingEnvironment.WebRootPath;
                string templateFileName = "LineReportEx.xlsx";
                string resFileName = FileHelper.RefineFileName($"Линия {currentLine.NameFrom} - {currentLine.NameTo}.xlsx");

                FileInfo templateFile = new FileInfo(Path.Combine(webroot, _pathToTemplate, templateFileName));

                string pathToResult = Path.Combine(webroot, "ExcelFiles", UserProvider.GetUserID.ToString() ?? "");
                DirectoryInfo dir = new DirectoryInfo(pathToResult);
                if (!dir.Exists)
                    dir.Create();

                string pathToTemplateFile = Path.Combine(pathToResult, resFileName);
                resFile = new FileInfo(pathToTemplateFile);

                if (!templateFile.Exists)
                    throw new Exception("Не найден шаблон документа");

                if (resFile.Exists)
                    resFile.Delete();

                using (var package = new ExcelPackage(resFile, templateFile))
                {
                    var workbook = package.Workbook;
                    workbook.Worksheets[1].Name = "Отчет";

                    var worksheet = workbook.Worksheets[1];

                    // Each span fills a fixed block of 12 rows starting at row 4. rowSort is the
                    // span's sequence number in column A.
                    int row = 4;
                    int rowSort = 1;

                    worksheet.Cells[1, 2].Value = currentLine.Name.IsEmpty() ? $"{currentLine.NameFrom} - {currentLine.NameTo}" : currentLine.Name;

                    foreach (var res in resLine.Spans)
                    {
                        worksheet.Cells[row, 1].Value = rowSort;
                        worksheet.Cells[row, 2].Value = res.Supports;
                        worksheet.Cells[row, 3].Value = res.Phase;
                        worksheet.Cells[row, 4].Value = res.Wire;
                        // First block row: continuous-current (ДДТН) values, one column per entry
                        // of Icont, starting at column F.
                        worksheet.Cells[row, 5].Value = "ДДТН (нагрев до 70)";

                        int i = 1;
                        // i starts at 1, so "i++ + 5" writes to column 6 + j and leaves i pointing
                        // one past it. That is why the highlight below uses i - 1 + 5 to reach the
                        // same cell.
                        for (int j = 0; j < res.Icont.Length; j++)
                        {
                            var current = res.Icont[j];

                            worksheet.Cells[row, i++ + 5].Value = current.ToString("0.00");

                            // A current is highlighted coral when it is below the line's minimum
                            // for that column plus 0.1. For example, with a minimum of 500, the
                            // value 500.05 is marked and 500.2 is not.
                            if (current < resLine.Iminimals[j] + 0.1)
                            {
                                worksheet.Cells[row, i - 1 + 5].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                worksheet.Cells[row, i - 1 + 5].Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#FF7F50"));
                            }
                        }

                        row++;

                        // Second block row: emergency-current (АДТН) values from Iemrg, compared
                        // with the same line minimums.
                        worksheet.Cells[row, 5].Value = "АДТН (нагрев до 90/80)";

                        i = 1;
                        for (int j = 0; j < res.Iemrg.Length; j++)
                        {
                            var current = res.Iemrg[j];

                            worksheet.Cells[row, i++ + 5].Value = current.ToString("0.00");

                            if (current < resLine.Iminimals[j] + 0.1)
                            {
                                worksheet.Cells[row, i - 1 + 5].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                worksheet.Cells[row, i - 1 + 5].Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#FF7F50"));
                            }
                        }

                        row++;

                        worksheet.Cells[row, 5].Value = "Допустимая температура провода по условиям сохранения габаритов до земли";
                        // Values at or beyond ±1000000 mean "no limit" and are written as "> max"
                        // or "< min" instead of a number.
                        worksheet.Cells[row, 6].Value = res.Tgrnd >= 1000000 ? "> max" : res.Tgrnd <= -1000000 ? "< min" : res.Tgrnd.ToString("0.00");

                        // The ground-clearance temperature is marked yellow when it does not
                        // exceed the emergency temperature Temrg.
                        if (res.Tgrnd <= res.Temrg)
                        {
                            worksheet.Cells[row, 6].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                            worksheet.Cells[row, 6].Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#FFFF00"));
                        }

                        row++;

                        worksheet.Cells[row, 5].Value = "АДТН, соответствующий допустимой температуре провода по условиям сохранения габаритов до земли";

                        i = 1;
                        for (int j = 0; j < res.Igrnd.Length; j++)
                        {
                            var current = res.Igrnd[j];
                            // A null entry writes nothing but still advances i, so later values
                            // stay in the column that matches their index j and its minimum.
                            if (current != null)
                            {
                                worksheet.Cells[row, i++ + 5].Value = res.Tgrnd >= 1000000 ? "> max" : res.Tgrnd <= -1000000 ? "< min" : current.Value.ToString("0.00");

                                if (current < resLine.Iminimals[j] + 0.1)
                                {
                                    worksheet.Cells[row, i - 1 + 5].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                    worksheet.Cells[row, i - 1 + 5].Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#FF7F50"));
                                }
                            }
                            else
                                i++;
                        }

                        row++;

                        worksheet.Cells[row, 5].Value = "Допустимая температура провода по условиям сохранения габаритов до препятствий и пересечений";

                        // Spans without barriers leave the barrier temperature, barrier currents,
                        // barrier distance and barrier conditions rows empty, but the rows are
                        // still counted, so every block stays 12 rows high.
                        if (res.HasBarriers)
                        {
                            worksheet.Cells[row, 6].Value = res.Tbar >= 1000000 ? "> max" : res.Tbar <= -1000000 ? "< min" : res.Tbar.ToString("0.00");

                            if (res.Tbar <= res.Temrg)
                            {
                                worksheet.Cells[row, 6].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                worksheet.Cells[row, 6].Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#FFFF00"));
                            }
                        }

                        row++;

                        worksheet.Cells[row, 5].Value = "АДТН, соответствующий допустимой температуре провода по условиям сохранения габаритов до препятствий и пересечений";

                        i = 1;
                        // Barrier currents follow the same rules as the ground currents: nulls
                        // skip a column, ±1000000 prints the limit text, and low values are
                        // highlighted coral.
                        if (res.HasBarriers)
                        {
                            for (int j = 0; j < res.Ibar.Length; j++)
                            {
                                var current = res.Ibar[j];
                                if (current != null)
                                {
                                    worksheet.Cells[row, i++ + 5].Value = res.Tbar >= 1000000 ? "> max" : res.Tbar <= -1000000 ? "< min" : current.Value.ToString("0.00");

                                    if (current < resLine.Iminimals[j] + 0.1)
                                    {
                                        worksheet.Cells[row, i - 1 + 5].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                        worksheet.Cells[row, i - 1 + 5].Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#FF7F50"));
                                    }
                                }
                                else
                                    i++;
                            }
                        }

                        row++;

                        // Rows 7 and 8 of the block hold the allowed distance to ground and the
                        // allowed distance to the barrier, each as a single value in column F.
                        worksheet.Cells[row, 5].Value = "Допустимое расстояние от провода до поверхности земли";
                        worksheet.Cells[row, 6].Value = res.Hmingrnd.ToString("0.00");

                        row++;

                        worksheet.Cells[row, 5].Value = "Допустимое расстояние от провода до препятствия или пересечения";
                        if (res.HasBarriers)
                        {
                            worksheet.Cells[row, 6].Value = res.Hminbar.ToString("0.00");
                        }

                        row++;

                        // Each conditions pair is a header row followed by a value row. The
                        // headers go in columns F, I, M and Q, which match the merged groups F:H,
                        // I:L, M:P and Q:S set below.
                        worksheet.Cells[row, 5].Value = "Условия определения допустимого габаритного расстояния до поверхности земли";
                        worksheet.Cells[row, 6].Value = "Какой ток учитывается (не учитывается)";
                        worksheet.Cells[row, 9].Value = "Температура наружного воздуха";
                        worksheet.Cells[row, 13].Value = "Скорость ветра";
                        worksheet.Cells[row, 17].Value = "Длина пролёта (не более, м)";

                        row++;

                        worksheet.Cells[row, 6].Value = res.CondMinGround.I;
                        worksheet.Cells[row, 9].Value = res.CondMinGround.Tair;
                        worksheet.Cells[row, 13].Value = res.CondMinGround.Vwind;
                        worksheet.Cells[row, 17].Value = res.CondMinGround.Lspan;

                        row++;

                        worksheet.Cells[row, 5].Value = "Условия определения допустимого габаритного расстояния до препятствия или пересечения";
                        worksheet.Cells[row, 6].Value = "Какой ток учитывается (не учитывается)";
                        worksheet.Cells[row, 9].Value = "Температура наружного воздуха";
                        worksheet.Cells[row, 13].Value = "Скорость ветра";
                        worksheet.Cells[row, 17].Value = "Длина пролёта (не более, м)";

                        row++;

                        if (res.HasBarriers)
                        {
                            worksheet.Cells[row, 6].Value = res.CondMinBarrier.I;
                            worksheet.Cells[row, 9].Value = res.CondMinBarrier.Tair;
                            worksheet.Cells[row, 13].Value = res.CondMinBarrier.Vwind;
                            worksheet.Cells[row, 17].Value = res.CondMinBarrier.Lspan;
                        }

                        row++;

                        // Объединение столбцов
                        worksheet.Cells[row - 12, 1, row - 1, 1].Merge = true;
                        worksheet.Cells[row - 12, 2, row - 1, 2].Merge = true;
                        worksheet.Cells[row - 12, 3, row - 1, 3].Merge = true;

                        // Critical spans, as judged by resLine.IsCriticalSpan, get coral fill on
                        // their number, support and phase cells.
                        if (resLine.IsCriticalSpan(res))
                        {
                            worksheet.Cells[row - 12, 1, row - 1, 1].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                            worksheet.Cells[row - 12, 1, row - 1, 1].Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#FF7F50"));
                            worksheet.Cells[row - 12, 2, row - 1, 2].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                            worksheet.Cells[row - 12, 2, row - 1, 2].Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#FF7F50"));
                            worksheet.Cells[row - 12, 3, row - 1, 3].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                            worksheet.Cells[row - 12, 3, row - 1, 3].Style.Fill.BackgroundColor.SetColor(System.Drawing.ColorTranslator.FromHtml("#FF7F50"));
                        }

                        worksheet.Cells[row - 12, 4, row - 1, 4].Merge = true;

                        // The single-value rows (ground temperature, barrier temperature, ground
                        // distance and barrier distance, at block offsets 2, 4, 6 and 7) are
                        // merged from F to S.
                        worksheet.Cells[row - 5, 6, row - 5, 19].Merge = true;
                        worksheet.Cells[row - 6, 6, row - 6, 19].Merge = true;
                        worksheet.Cells[row - 8, 6, row - 8, 19].Merge = true;
                        worksheet.Cells[row - 10, 6, row - 10, 19].Merge = true;

                        // Column E is merged over each header and value pair, so each conditions
                        // label spans its two rows.
                        worksheet.Cells[row - 4, 5, row - 3, 5].Merge = true;
                        worksheet.Cells[row - 2, 5, row - 1, 5].Merge = true;

                        // The four conditions rows are each split into the same merged groups F:H,
                        // I:L, M:P and Q:S, so headers line up with their values.
                        worksheet.Cells[row - 4, 6, row - 4, 8].Merge = true;
                        worksheet.Cells[row - 4, 9, row - 4, 12].Merge = true;
                        worksheet.Cells[row - 4, 13, row - 4, 16].Merge = true;
                        worksheet.Cells[row - 4, 17, row - 4, 19].Merge = true;

                        worksheet.Cells[row - 3, 6, row - 3, 8].Merge = true;
                        worksheet.Cells[row - 3, 9, row - 3, 12].Merge = true;
                        worksheet.Cells[row - 3, 13, row - 3, 16].Merge = true;
                        worksheet.Cells[row - 3, 17, row - 3, 19].Merge = true;

                        worksheet.Cells[row - 2, 6, row - 2, 8].Merge = true;
                        worksheet.Cells[row - 2, 9, row - 2, 12].Merge = true;
                        worksheet.Cells[row - 2, 13, row - 2, 16].Merge = true;
                        worksheet.Cells[row - 2, 17, row - 2, 19].Merge = true;

                        worksheet.Cells[row - 1, 6, row - 1, 8].Merge = true;
                        worksheet.Cells[row - 1, 9, row - 1, 12].Merge = true;
                        worksheet.Cells[row - 1, 13, row - 1, 16].Merge = true;
                        worksheet.Cells[row - 1, 17, row - 1, 19].Merge = true;

                        rowSort++;
                    }

                    // Styling covers A4 to S of the last block row. It is skipped when there are
                    // no spans, since row - 1 would then be row 3.
                    if (resLine.Spans.Count() > 0)
                        AddStandartStyle(worksheet.Cells[4, 1, row - 1, 19]);

                    package.Save();
                }

                return File(@"~/ExcelFiles/" + UserProvider.GetUserID.ToString() + @"/" + resFileName, "application/vnd.ms-excel", resFileName);
            }
            catch (Exception ex)
            {
                Logger.AddLogAsync(ex).GetAwaiter().GetResult();

                return null;
            }
        }

        /// <summary>
        /// Скачивание отчета по токовой нагрузке в зависимости от метеоусловий
        /// </summary>
        [DeleteFile]
        public ActionResult GetCurrentReport(Guid spanId, Guid scId, bool isLine)
        {
            FileInfo resFile = null;

            try
            {
                string userName = UserProvider.GetUserName;

                // spanId may name a span or, when no span has that id, a line. In the line case
                // span stays null and the line is looked up by the same id.
                var span = _db.Spans.FirstOrDefault(x => x.Id == spanId);
                Line currentLine = null;
                if (span.IsNotNull())
                {
                    currentLine = _db.Lines.FirstOrDefault(x => x.Id == span.LineId);
                }
                else
                {
                    currentLine = _db.Lines.FirstOrDefault(x => x.Id == spanId);
                }

                // This logs whenever span is null, including the line case above. Execution
                // continues either way.
                if (span.IsNull() || currentLine.IsNull())
                    Logger.AddLogAsync(new Exception("Пролет не найден в базе")).GetAwaiter().GetResult();

                Dictionary<Guid, ResultSourceCondition[]> result = null;
                // The cached result maps each span id to its rows of weather conditions. It is
                // stored under scId plus the user id. A miss returns an error result instead of a
                // file.
                if (!_cache.TryGetValue(scId.ToString() + UserProvider.GetUserID.ToString(), out result) || result.IsNull())
                {
                    return Error("Не найдены данные по расчёту, пожалуйста, проведите расчёт заново");
                }

                string webRootPath = _hostingEnvironment.WebRootPath;
                string templateFileName = "CurrentReport.xlsx";
                // Line reports are named after the line. Span reports also name the support
                // numbers of the span.
                string resFileName = isLine ? $"Расчёт токов по линии {currentLine.NameFrom} - {currentLine.NameTo}.xlsx" : $"Расчёт токов по пролету {span.NumberSupport1} - {span.NumberSupport2} линии {currentLine.NameFrom} - {currentLine.NameTo}.xlsx";
                resFileName = FileHelper.RefineFileName(resFileName);

                FileInfo templateFile = new FileInfo(Path.Combine(webRootPath, _pathToTemplate, templateFileName));

                string newPathToFile = Path.Combine(webRootPath, "ExcelFiles", UserProvider.GetUserID.ToString() ?? "");
                DirectoryInfo dir = new DirectoryInfo(newPathToFile);
                if (!dir.Exists)
                    dir.Create();

                string pathToFile = Path.Combine(newPathToFile, resFileName);
                resFile = new FileInfo(pathToFile);

                if (!templateFile.Exists)
                    throw new Exception("Не найден шаблон документа");

                if (resFile.Exists)
                    resFile.Delete();

                ExcelPackage templatePackage = null;
                ExcelWorksheet templateSheet = null;
                // In line mode the template is also opened as a separate package, so its first
                // sheet can be copied for each extra span. That package is disposed only after the
                // report is saved.
                if (isLine)
                {
                    // лист-шаблон копируется в книгу отчёта, поэтому его пакет не закрывается раньше
                    templatePackage = new ExcelPackage(templateFile);
                    templateSheet = templatePackage.Workbook.Worksheets[1];
                }

                // A using statement on a null resource is allowed in C# and disposes nothing, so
                // templatePackage may stay null when isLine is false.
                using (templatePackage)
                using (ExcelPackage xlPackage = new ExcelPackage(resFile, templateFile))
                {
                    var wb = xlPackage.Workbook;

                    int row = 2;
                    int sheet = 1;
                    // One sheet per span id in the result, filled in dictionary order. sheet
                    // counts sheets from 1, matching the workbook's first sheet.
                    foreach (var item in result.Keys)
                    {
                        string nameSheet = "";
                        // The span variable is reused. When the key is not the current span, the
                        // span is loaded from the database, and its CountWire is what scales the
                        // currents on this sheet.
                        if (span.IsNotNull() && span.Id == item)
                        {
                            nameSheet = $"{span.NumberSupport1} - {span.NumberSupport2}";
                        }
                        else
                        {
                            span = _db.Spans.FirstOrDefault(x => x.Id == item);

                            if (span.IsNotNull())
                                nameSheet = $"{span.NumberSupport1} - {span.NumberSupport2}";
                        }

                        // If the workbook has fewer sheets than the counter, a sheet is added,
                        // copied from the template sheet in line mode and blank otherwise. If not,
                        // the existing sheet is renamed. For example, a one-sheet template with
                        // three spans renames sheet 1 and adds sheets 2 and 3.
                        if (wb.Worksheets.Count < sheet)
                        {
                            if (templateSheet.IsNotNull())
                                wb.Worksheets.Add(nameSheet, templateSheet);
                            else
                                wb.Worksheets.Add(nameSheet);
                        }
                        else
                        {
                            wb.Worksheets[sheet].Name = nameSheet;
                        }

                        var ws = wb.Worksheets[sheet];

                        // Data rows restart at row 2 on each sheet, below the template's header
                        // row.
                        row = 2;
                        sheet++;

                        foreach (var value in result[item])
                        {
                            ws.Cells[row, 1].Value = value.AirTemperature.ToString("0.00");
                            ws.Cells[row, 2].Value = value.WindSpeed.ToString("0.00");
                            ws.Cells[row, 3].Value = value.I.ToString("0.");
                            ws.Cells[row, 4].Value = value.WireTemperature.ToString("0.00");
                            // Imd and Imdd are per-wire values multiplied by the span's wire count
                            // and rounded. For example, 350.4 × 3 = 1051.2 is written as "1051".
                            ws.Cells[row, 5].Value = (value.Imd * span.CountWire).ToString("0.");
                            ws.Cells[row, 6].Value = (value.Imdd * span.CountWire).ToString("0.");

                            row++;
                        }

                        // row-- passes the current row, one past the last data row, so the styled
                        // range A1:F<row> ends one row below the data.
                        AddStandartStyle(ws.Cells[1, 1, row--, 6]);
                    }

                    xlPackage.Save();
                }

                return File(@"~/ExcelFiles/" + UserProvider.GetUserID.ToString() + @"/" + resFileName, "application/vnd.ms-excel", resFileName);
            }
            catch (Exception ex)
            {
                Logger.AddLogAsync(ex).GetAwaiter().GetResult();
                return null;
            }
        }

        /// <summary>
        /// Скачивание отчета по терминальному и коммутационному оборудованию
        /// </summary>
        [DeleteFile]
        public ActionResult GetTerminalEquipmentReport(Guid terminalId, string type)
        {
            FileInfo resFile = null;
            try
            {
                string userName = UserProvider.GetUserName;

                TerminalCalcView[] result = null;
                IDictionary<int, IDictionary<int, int>> nRows = null;
                // This cache key is the terminal id alone, without the user id. A missing, null or
                // empty result returns an error result.
                if (!_cache.TryGetValue(terminalId.ToString() ?? "", out result) || result.IsNull() || result.Length == 0)
                {
                    return Error("Отчет не найден, попробуйте повторить расчёт");
                }

                // The row plan is cached under "rows_<terminal id>". For each result index it
                // gives row counts: [0] is the whole block height, [1] the first-position section
                // and [2] the second-position section.
                if (!_cache.TryGetValue($"rows_{terminalId.ToString()}", out nRows) || result.IsNull() || result.Length == 0)
                {
                    return Error("Отчет не найден, попробуйте повторить расчёт");
                }

                string webroot = _hostingEnvironment.WebRootPath;
                string templateFileName = "TerminalEquipmentReport.xlsx";
                string templateFileName2 = "TerminalShortEquipmentReport.xlsx";
                // The file is named after the first result's Name.
                string resFileName = FileHelper.RefineFileName($@"Оборудование линии {result[0].Name}.xlsx");

                FileInfo templateFile = new FileInfo(Path.Combine(webroot, _pathToTemplate, templateFileName));
                FileInfo templateFile2 = new FileInfo(Path.Combine(webroot, _pathToTemplate, templateFileName2));

                string pathToResult = Path.Combine(webroot, "ExcelFiles", UserProvider.GetUserID.ToString() ?? "");
                DirectoryInfo dir = new DirectoryInfo(pathToResult);
                if (!dir.Exists)
                    dir.Create();

                string pathToTemplateFile = Path.Combine(pathToResult, resFileName);
                resFile = new FileInfo(pathToTemplateFile);

                // Both the full template and the short template must exist, whatever type was
                // asked for.
                if (!templateFile.Exists || !templateFile2.Exists)
                    throw new Exception("Не найден шаблон документа");

                if (resFile.Exists)
                    resFile.Delete();

                // The short-template package stays open for the whole build. The full-template
                // package's first sheet, worksheet0, is the copy source for every full-report
                // sheet added below.
                using (var package2 = new ExcelPackage(templateFile2, false))
                {
                    var workbook2 = package2.Workbook;
                    var worksheet2 = workbook2.Worksheets[1];

                    using (var package0 = new ExcelPackage(templateFile, false))
                    {
                        var workbook0 = package0.Workbook;
                        var worksheet0 = workbook0.Worksheets[1];

                        // "short" and "both" start the result from the short template. "full",
                        // null or any other value start it from the full template.
                        using (var package = new ExcelPackage(resFile, type == "both" || type == "short" ? templateFile2  : templateFile))
                        {
                            var workbook = package.Workbook;
                            workbook.Worksheets[1].Name = "Отчет";

                            var worksheet = workbook.Worksheets[1];

                            // Short report: two rows per result without an AdditionName, starting
                            // at row 4. Column A holds the name in a merged two-row cell.
                            if (type == "both" || type == "short")
                            {
                                workbook.Worksheets[1].Name = "Краткий отчет";

                                int row = 4;

                                foreach (var item in result)
                                {
                                    // Results that have an AdditionName are left out of the short
                                    // report. The full report puts them on "Ремонтная схема"
                                    // sheets.
                                    if (!item.AdditionName.IsNotEmpty())
                                    {
                                        // создаём объединение ячеек с названием Points для первого объединения и название точки для второго
                                        if (!worksheet.Cells[string.Format("A{0}:A{1}", row, row + 1)].Merge)
                                        {
                                            // The merge is set only if the pair is not already
                                            // merged, since the template may already merge these
                                            // cells.
                                            worksheet.Cells[string.Format("A{0}:A{1}", row, row + 1)].Merge = true;
                                            worksheet.Cells[string.Format("A{0}", row)].Style.Font.Bold = true;
                                        }

                                        // название точки
                                        worksheet.Cells[string.Format("A{0}", row)].Value = item.Name;

                                        // добавляем границы для data-ячеек
                                        var borderTop = worksheet.Cells[string.Format("A{0}:N{1}", row, row + result.Count() * 2 - 1)].Style.Border.Top;
                                        // Borders and alignment are applied from the current row
                                        // through row + 2 × results − 1 on each pass. For example,
                                        // three results starting at row 4 give A4:N9 on the first
                                        // pass and a shorter range on later passes.
                                        var borderBottom = worksheet.Cells[string.Format("A{0}:N{1}", row, row + result.Count() * 2 - 1)].Style.Border.Bottom;
                                        worksheet.Cells[string.Format("A{0}:N{1}", row, row + result.Count() * 2 - 1)].Style.Border.Left.Style =
                                            worksheet.Cells[string.Format("A{0}:N{1}", row, row + result.Count() * 2 - 1)].Style.Border.Right.Style =
                                            ExcelBorderStyle.Thin;
                                        borderBottom.Style = borderTop.Style = ExcelBorderStyle.Thin;

                                        // цвет data-ячеек
                                        worksheet.Cells[string.Format("K{0}:K{1}", row, row + result.Count() * 2 - 1)].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                        // Column K of the same range is filled yellow.
                                        worksheet.Cells[string.Format("K{0}:K{1}", row, row + result.Count() * 2 - 1)].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Yellow);

                                        // выравнивание
                                        worksheet.Cells[string.Format("A{0}:N{1}", row, row + result.Count() * 2 - 1)].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                                        worksheet.Cells[string.Format("A{0}:N{1}", row, row + result.Count() * 2 - 1)].Style.VerticalAlignment = ExcelVerticalAlignment.Center;

                                        // вставка данных
                                        FillCurrentCells(worksheet, item.MinValues
                                            .SelectMany(x => x.MinValues.Take(1), (x, o) => o).ToList(),
                                            row, 2);

                                        // Each result takes two rows: maximum currents on the
                                        // first, minimum currents on the second. These are the
                                        // first entry of each MinValues group, written by
                                        // FillCurrentCells from column B.
                                        row = row + 2;
                                    }
                                }

                                // For "both", a full-report sheet copied from the full template is
                                // added after the short sheet, and the full loop below starts on
                                // it.
                                if (type == "both")
                                {
                                    worksheet = workbook.Worksheets.Add("Отчет", worksheet0);
                                }
                            }

                            // The full report runs for null, "full" and "both". Any other type
                            // value, such as "short", skips it.
                            if (type.IsNull() || type == "full" || type == "both")
                            {
                                int all = 0;
                                int countAdditional = 1;

                                foreach (var item in result)
                                {
                                    // The first result reuses the current sheet and renames it
                                    // "Отчет по <name>". Each later result with an AdditionName
                                    // gets a numbered "Ремонтная схема" sheet, and other later
                                    // results get their own "Отчет по" sheet. All of them are
                                    // copied from the full template.
                                    if (all != 0 && item.AdditionName.IsNotEmpty())
                                    {
                                        worksheet = workbook.Worksheets.Add("Ремонтная схема " + countAdditional.ToString() + " (" + item.Name + ")", worksheet0);
                                        countAdditional++;
                                    }
                                    else
                                    {
                                        if (all != 0)
                                            worksheet = workbook.Worksheets.Add($"Отчет по {item.Name}", worksheet0);

                                        worksheet.Name = $"Отчет по {item.Name}";
                                    }

                                    // Every full-report block starts at row 5. Its height comes
                                    // from the row plan for this result index, all, so nRows must
                                    // hold an entry for every result.
                                    int row = 5;

                                    // создаём объединение ячеек с названием Points для первого объединения и название точки для второго
                                    worksheet.Cells[string.Format("A{0}:A{1}", row, row + nRows[all][0] - 1)].Merge = true;
                                    // Columns A and B span the whole block. Column C is split into
                                    // a first-position section from row + 4 over nRows[1] rows and
                                    // a second-position section right after it over nRows[2] rows.
                                    // For example, with 20, 6 and 8: A5:A24, C9:C14 and C15:C22.
                                    worksheet.Cells[string.Format("B{0}:B{1}", row, row + nRows[all][0] - 1)].Merge = true;

                                    worksheet.Cells[string.Format("C{0}:C{1}", row + 4, row + 4 + nRows[all][1] - 1)].Merge = true;
                                    worksheet.Cells[string.Format("C{0}:C{1}", row + 4 + nRows[all][1], row + 4 + nRows[all][1] + nRows[all][2] - 1)].Merge = true;

                                    // название точки
                                    worksheet.Cells[string.Format("A{0}", row)].Value = all + 1;

                                    // Column B holds the name plus the addition name on a new
                                    // line, rotated 90 degrees. The From and To labels in column C
                                    // are rotated the same way.
                                    worksheet.Cells[string.Format("B{0}", row)].Value = item.Name + Environment.NewLine + item.AdditionName;
                                    worksheet.Cells[string.Format("B{0}", row)].Style.WrapText = true;
                                    worksheet.Cells[string.Format("B{0}", row)].Style.TextRotation = 90;
                                    worksheet.Cells[string.Format("C{0}", row + 4)].Value = item.From;
                                    worksheet.Cells[string.Format("C{0}", row + 4)].Style.TextRotation = 90;
                                    worksheet.Cells[string.Format("C{0}", row + 4 + nRows[all][1])].Value = item.To;
                                    worksheet.Cells[string.Format("C{0}", row + 4 + nRows[all][1])].Style.TextRotation = 90;

                                    // The last two rows of the block are merged across C to E for
                                    // a bold name caption. S:T is merged over the whole block for
                                    // the notes.
                                    worksheet.Cells[string.Format("C{0}:E{1}", row + nRows[all][0] - 2, row + nRows[all][0] - 1)].Merge = true;
                                    worksheet.Cells[string.Format("C{0}", row + nRows[all][0] - 2)].Style.TextRotation = 0;
                                    worksheet.Cells[string.Format("C{0}", row + nRows[all][0] - 2)].Style.Font.Bold = true;
                                    worksheet.Cells[string.Format("C{0}", row + nRows[all][0] - 2)].Value = item.Name;
                                    worksheet.Cells[$"S{row}:T{row + nRows[all][0] - 1}"].Merge = true;

                                    // The first two row pairs are fixed: "Провод" at rows 5-6 and
                                    // "Кабельный участок" at rows 7-8. Their E cells are merged to
                                    // take the separate-phase and separate-power names. count then
                                    // becomes 2, so the equipment rows begin at row + 4, where the
                                    // first-position section starts.
                                    int count = 1;
                                    worksheet.Cells[$"C{row}:D{row + 1}"].Merge = true;
                                    worksheet.Cells[$"C{row + 2 * count}:D{row + 2 * count + 1}"].Merge = true;
                                    worksheet.Cells[$"E{row}:E{row + 1}"].Merge = true;
                                    worksheet.Cells[$"E{row + 2 * count}:E{row + 2 * count + 1}"].Merge = true;
                                    worksheet.Cells[string.Format("C{0}", row)].Value = "Провод";
                                    worksheet.Cells[string.Format("C{0}", row + 2 * count)].Value = "Кабельный участок";
                                    count++;

                                    // Positions 0 and 1 are filled in turn, each with six
                                    // equipment types in a fixed order. Each FillCurrentRow call
                                    // adds its number of groups (at least one) to count, so the
                                    // next type's rows follow directly.
                                    byte i = 0;
                                    while (i < 2)
                                    {
                                        // Only Wire and VLCable rows are written with a separate
                                        // name cell in column E. The other types merge D:E for
                                        // their label.
                                        FillCurrentRow(worksheet, item.Rows.Where(x => x.Type == ETypeTerminal.Wire && x.Position == i).ToList(),
                                            row, ref count, ETypeTerminal.Wire, i, true);
                                        FillCurrentRow(worksheet, item.Rows.Where(x => x.Type == ETypeTerminal.VLCable && x.Position == i).ToList(),
                                            row, ref count, ETypeTerminal.VLCable, i, true);
                                        FillCurrentRow(worksheet, item.Rows.Where(x => x.Type == ETypeTerminal.Busbar && x.Position == i).ToList(),
                                            row, ref count, ETypeTerminal.Busbar, i);
                                        FillCurrentRow(worksheet, item.Rows.Where(x => x.Type == ETypeTerminal.CurrentTransformer && x.Position == i).ToList(),
                                            row, ref count, ETypeTerminal.CurrentTransformer, i);

                                        FillCurrentRow(worksheet, item.Rows.Where(x => x.Type == ETypeTerminal.KaSwitch && x.Position == i).ToList(),
                                            row, ref count, ETypeTerminal.KaSwitch, i);
                                        FillCurrentRow(worksheet, item.Rows.Where(x => x.Type == ETypeTerminal.Switch && x.Position == i).ToList(),
                                            row, ref count, ETypeTerminal.Switch, i);

                                        i++;
                                    }

                                    // Separate-phase and separate-power currents go into the two
                                    // fixed pairs at rows 5 and 7, from column F. Their names are
                                    // written into E5 and E7.
                                    FillCurrentCells(worksheet, item.Rows.Where(x => x.Type == ETypeTerminal.SeparatePhase).ToList(),
                                        row, 6, ETypeTerminal.SeparatePhase, position: null, nameCell: $"E{row}");
                                    FillCurrentCells(worksheet, item.Rows.Where(x => x.Type == ETypeTerminal.SeparatePower).ToList(),
                                        row + 2, 6, ETypeTerminal.SeparatePower, position: null, nameCell: $"E{row + 2}");

                                    // After every group, the first entry of each MinValues set
                                    // fills the next pair, at row + 2 × count.
                                    FillCurrentCells(worksheet, item.MinValues.SelectMany(x => x.MinValues.Take(1), (x, o) => o).ToList(),
                                        row + 2 * count, 6);

                                    // The notes cell S<row> is built as rich text: a "ДДТН:"
                                    // heading, the maximum-current notes sorted by SortGroup, then
                                    // "АДТН:" and the minimum-current notes.
                                    worksheet.Cells[$"S{row}"].RichText.Add("ДДТН:" + Environment.NewLine);
                                    foreach (var note in item.Notes.Where(x => x.TypeCurrent == ETypeTerminalCurrent.Maximum).OrderBy(x => x.SortGroup))
                                    {
                                        var rich = worksheet.Cells[$"S{row}"].RichText.Add(note.Note + Environment.NewLine);
                                        rich.Bold = false;
                                        rich.Italic = false;
                                        rich.UnderLine = false;

                                        // Notes use the same styling as the current cells: bold
                                        // for separate power and phase, italic for wire and cable,
                                        // and underline for all other types. A reader can match
                                        // each note to its currents this way.
                                        if (note.Type == ETypeTerminal.SeparatePower || note.Type == ETypeTerminal.SeparatePhase)
                                        {
                                            rich.Bold = true;
                                        }
                                        else if (note.Type == ETypeTerminal.Wire || note.Type == ETypeTerminal.VLCable)
                                        {
                                            rich.Italic = true;
                                        }
                                        else
                                        {
                                            rich.UnderLine = true;
                                        }
                                    }

                                    // Runs inherit nothing useful here, so each new run resets
                                    // bold, italic and underline before one of them is set.
                                    var rich2 = worksheet.Cells[$"S{row}"].RichText.Add(Environment.NewLine + "АДТН:" + Environment.NewLine);
                                    rich2.Bold = false;
                                    rich2.Italic = false;
                                    rich2.UnderLine = false;
                                    foreach (var note in item.Notes.Where(x => x.TypeCurrent == ETypeTerminalCurrent.Minimum).OrderBy(x => x.SortGroup))
                                    {
                                        var rich = worksheet.Cells[$"S{row}"].RichText.Add(note.Note + Environment.NewLine);
                                        rich.Bold = false;
                                        rich.Italic = false;
                                        rich.UnderLine = false;

                                        if (note.Type == ETypeTerminal.SeparatePower || note.Type == ETypeTerminal.SeparatePhase)
                                        {
                                            rich.Bold = true;
                                        }
                                        else if (note.Type == ETypeTerminal.Wire || note.Type == ETypeTerminal.VLCable)
                                        {
                                            rich.Italic = true;
                                        }
                                        else
                                        {
                                            rich.UnderLine = true;
                                        }
                                    }

                                    // границы для объединённых ячеек по вертикали - Главная таблица
                                    var borderTop = worksheet.Cells[$"A{row}:T{row + nRows[all][0] - 1}"].Style.Border.Top;
                                    // Thin borders on all four sides of every cell in A to T of
                                    // the block, then centred and wrapped text.
                                    var borderBottom = worksheet.Cells[$"A{row}:T{row + nRows[all][0] - 1}"].Style.Border.Bottom;
                                    worksheet.Cells[$"A{row}:T{row + nRows[all][0] - 1}"].Style.Border.Left.Style =
                                        worksheet.Cells[$"A{row}:T{row + nRows[all][0] - 1}"].Style.Border.Right.Style =
                                        ExcelBorderStyle.Thin;
                                    borderBottom.Style = borderTop.Style = ExcelBorderStyle.Thin;

                                    // выравнивание
                                    worksheet.Cells[$"A{row}:T{row + nRows[all][0] - 1}"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                                    worksheet.Cells[$"A{row}:T{row + nRows[all][0] - 1}"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                                    worksheet.Cells[$"A{row}:T{row + nRows[all][0] - 1}"].Style.WrapText = true;

                                    // цвет data-ячеек
                                    worksheet.Cells[$"O{row}:O{row + nRows[all][0] - 1}"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                                    // Column O of the block is filled yellow.
                                    worksheet.Cells[$"O{row}:O{row + nRows[all][0] - 1}"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Yellow);

                                    all++;
                                }
                            }

                            package.Save();
                        }
                    }
                }

                return File(@"~/ExcelFiles/" + UserProvider.GetUserID.ToString() + @"/" + resFileName, "application/vnd.ms-excel", resFileName);
            }
            catch (Exception ex)
            {
                Logger.AddLogAsync(ex).GetAwaiter().GetResult();
                return null;
            }
            finally
            {
                // The finally block runs for every exit, including the error results. It registers
                // file deletion for after the response has been sent, so the saved workbook is
                // removed once it has been streamed. DeleteFile accepts a null resFile.
                HttpContext.Response.OnCompleted(() => { return DeleteFile(resFile); });
            }
        }

        /// <summary>
        /// Скачивание отчета по перегрузу линии
        /// </summary>
        [DeleteFile]
        public ActionResult GetOverloadLineReport(Guid lineId)
        {
            FileInfo resFile = null;
            try
            {
                // The overload result is stored under "CalculateOverloadLine" + line id + user id.
                // A miss is only logged, and the action returns null.
                var cacheKey = $"CalculateOverloadLine{lineId}{UserProvider.GetUserID}";
                var result = new OverloadLineCalcRes();
                if (!_cache.TryGetValue(cacheKey, out result) || result.IsNull())
                {
                    Logger.AddLogAsync(new Exception("Данные не найдены в кэше")).GetAwaiter().GetResult();
                    return null;
                }

                // The line must exist for its endpoint names, which form the file name.
                var line = _db.Lines.Include(x => x.Spans).FirstOrDefault(x => x.Id == lineId);
                if (line.IsNull())
                {
                    Logger.AddLogAsync(new Exception("Линия не найдена в базе")).GetAwaiter().GetResult();
                    return null;
                }

                var resFileName = FileHelper.RefineFileName($"Линия {line.NameFrom} - {line.NameTo}.xlsx");

                var webroot = _hostingEnvironment.WebRootPath;
                var pathToResult = Path.Combine(webroot, "ExcelFiles", UserProvider.GetUserID.ToString() ?? "");
                var dir = new DirectoryInfo(pathToResult);
                if (!dir.Exists)
                    dir.Create();

                var pathToTemplateFile = Path.Combine(pathToResult, resFileName);
                resFile = new FileInfo(pathToTemplateFile);

                if (resFile.Exists)
                    resFile.Delete();

                // A blank package: the sheet "Токи перегруза" and its layout are built entirely in
                // code.
                using (var package = new ExcelPackage(resFile))
                {
                    var workbook = package.Workbook;
                    var worksheet = workbook.Worksheets.Add("Токи перегруза");

                    worksheet.Cells[2, 1].Value = result.LineName;
                    worksheet.Column(1).Width = 5;
                    worksheet.Cells[4, 1, 5, 1].Merge = true;
                    worksheet.Cells[4, 1, 5, 1].Style.Font.Bold = true;
                    worksheet.Cells[4, 1, 5, 1].Value = "№";
                    worksheet.Cells[4, 1, 5, 1].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                    worksheet.Cells[4, 1, 5, 1].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                    worksheet.Cells[4, 1, 5, 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                    worksheet.Column(2).Width = 20;
                    worksheet.Cells[4, 2, 5, 2].Merge = true;
                    worksheet.Cells[4, 2, 5, 2].Style.Font.Bold = true;
                    worksheet.Cells[4, 2, 5, 2].Value = "Время перегруза";
                    worksheet.Cells[4, 2, 5, 2].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                    worksheet.Cells[4, 2, 5, 2].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                    worksheet.Cells[4, 2, 5, 2].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                    worksheet.Column(3).Width = 20;
                    worksheet.Cells[4, 3, 5, 3].Merge = true;
                    worksheet.Cells[4, 3, 5, 3].Style.Font.Bold = true;
                    worksheet.Cells[4, 3, 5, 3].Value = "Критический пролет";
                    worksheet.Cells[4, 3, 5, 3].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                    worksheet.Cells[4, 3, 5, 3].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                    worksheet.Cells[4, 3, 5, 3].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                    // Row 4 has a merged heading over one column per air temperature, from column
                    // D to 3 + the number of temperatures.
                    worksheet.Cells[4, 4, 4, 3 + result.AirTemperatures.Count()].Merge = true;
                    worksheet.Cells[4, 4, 4, 3 + result.AirTemperatures.Count()].Style.Font.Bold = true;
                    worksheet.Cells[4, 4, 4, 3 + result.AirTemperatures.Count()].Value = "Значения токов перегруза (А) для заданной температуры наружного воздуха (град С)";
                    worksheet.Cells[4, 4, 4, 3 + result.AirTemperatures.Count()].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                    worksheet.Cells[4, 4, 4, 3 + result.AirTemperatures.Count()].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                    // Row 5 lists the air temperatures, one per column from D. Each row's Currents
                    // are written in the same order, so the two sequences must line up.
                    var airTemperatureCount = 0;
                    foreach (var airTemperature in result.AirTemperatures)
                    {
                        worksheet.Column(4 + airTemperatureCount).Width = 10;
                        worksheet.Cells[5, 4 + airTemperatureCount].Style.Font.Bold = true;
                        worksheet.Cells[5, 4 + airTemperatureCount].Value = airTemperature;
                        worksheet.Cells[5, 4 + airTemperatureCount].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                        worksheet.Cells[5, 4 + airTemperatureCount].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        airTemperatureCount++;
                    }

                    // Body rows start at row 6, one per overload time, with a running number in
                    // column A.
                    var row = 6;
                    var rowSort = 1;
                    foreach (var item in result.OverloadTimeCalcs)
                    {
                        worksheet.Cells[row, 1].Value = rowSort;
                        worksheet.Cells[row, 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        // The time is given in seconds and split into whole hours, then minutes,
                        // then seconds. Hours appear only from 3600 s and minutes only from 60 s.
                        // For example, 3725 s gives "1 ч 2 м 5 с" and 45 s gives "45 с".
                        worksheet.Cells[row, 2].Value = $"{(item.OverloadTime >= 3600 ? $"{(int)TimeSpan.FromSeconds(item.OverloadTime).TotalHours} ч " : "")}{(item.OverloadTime >= 60 ? $"{TimeSpan.FromSeconds(item.OverloadTime).Minutes} м " : "")}{TimeSpan.FromSeconds(item.OverloadTime).Seconds} с";
                        worksheet.Cells[row, 2].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        worksheet.Cells[row, 3].Value = item.CriticalSpan;
                        worksheet.Cells[row, 3].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                        var currentCount = 0;
                        // Currents are written from column D as whole numbers.
                        foreach (var current in item.Currents)
                        {
                            worksheet.Cells[row, 4 + currentCount].Value = current;
                            worksheet.Cells[row, 4 + currentCount].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                            worksheet.Cells[row, 4 + currentCount].Style.Numberformat.Format = "0";
                            currentCount++;
                        }

                        // Every cell of the row, from A to the last temperature column, gets thin
                        // borders on all sides.
                        worksheet.Cells[row, 1, row, 3 + result.AirTemperatures.Count()].Style.Border.Top.Style = ExcelBorderStyle.Thin;
                        worksheet.Cells[row, 1, row, 3 + result.AirTemperatures.Count()].Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
                        worksheet.Cells[row, 1, row, 3 + result.AirTemperatures.Count()].Style.Border.Left.Style = ExcelBorderStyle.Thin;
                        worksheet.Cells[row, 1, row, 3 + result.AirTemperatures.Count()].Style.Border.Right.Style = ExcelBorderStyle.Thin;
                        row++;
                        rowSort++;
                    }

                    package.Save();
                }

                return File(@"~/ExcelFiles/" + UserProvider.GetUserID.ToString() + @"/" + resFileName, "application/vnd.ms-excel", resFileName);
            }
            catch (Exception ex)
            {
                Logger.AddLogAsync(ex).GetAwaiter().GetResult();
                return null;
            }

        }
        #endregion

        /// <summary>
        /// Serves the user guide PDF from the web root's doc folder under a fixed download name.
        /// </summary>
        public ActionResult DownloadUserInstraction()
        {
            return File(@"~/doc/ruk_user.pdf", "application/pdf", @"rukovodstvo_polzovatelya.pdf");
        }

        #region Helpers
        /// <summary>
        /// Стандартное оформление ячейки в Excel файле
        /// </summary>
        private void AddStandartStyle(ExcelRange cells)
        {
            // A thin black outline around the whole range, then thin black borders on every side
            // of every cell inside it.
            cells.Style.Border.BorderAround(ExcelBorderStyle.Thin, System.Drawing.Color.Black);

            var border = cells.Style.Border.Bottom;
            var border2 = cells.Style.Border.Top;
            // The chained assignment gives the bottom, top, left and right borders the same thin
            // style in one statement.
            border.Style = border2.Style = cells.Style.Border.Left.Style = cells.Style.Border.Right.Style = ExcelBorderStyle.Thin;

            cells.Style.Border.Bottom.Color.SetColor(System.Drawing.Color.Black);
            cells.Style.Border.Top.Color.SetColor(System.Drawing.Color.Black);
            cells.Style.Border.Left.Color.SetColor(System.Drawing.Color.Black);
            cells.Style.Border.Right.Color.SetColor(System.Drawing.Color.Black);

            // Times New Roman 11 with top-left alignment. This replaces any font and alignment
            // that the template or earlier code set on these cells.
            cells.Style.Font.Name = "Times New Roman";
            cells.Style.Font.Size = 11;
            cells.Style.VerticalAlignment = ExcelVerticalAlignment.Top;
            cells.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
        }

        /// <summary>
        /// Удаление выбранного Excel файла
        /// </summary>
        private static Task DeleteFile(FileInfo file)
        {
            // Always returns a completed task, so it fits the Func<Task> callback of
            // Response.OnCompleted. A null or already missing file does nothing, and any exception
            // from the deletion is swallowed.
            try
            {
                if (file.IsNull() || !file.Exists)
                    return Task.CompletedTask;
                FileInfo currentFileInfo = file;
                // The file is deleted repeatedly until File.Exists reports it gone.
                while (System.IO.File.Exists(currentFileInfo.FullName))
                    System.IO.File.Delete(currentFileInfo.FullName);

                return Task.CompletedTask;
            }
            catch
            {
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// FillCurrentRow
        /// </summary>
        private void FillCurrentRow(ExcelWorksheet sheet, IList<IIdtnRow> rows, int firstCell, ref int step, ETypeTerminal type, byte pos, bool withName = false, int column = 6)
        {
            // rows already hold one type and one position. Each distinct Group becomes one two-row
            // pair, in ascending Group order, and current ends up as the number of groups.
            int current = rows.Count(x => x.Position == pos && x.Type == type) / 26;
            var grpRows = rows.GroupBy(x => x.Group).OrderBy(x => x.Key).ToArray();
            current = grpRows.Count();
            int? row = null;

            // At least one pair is written even with no rows, so every equipment type keeps a
            // labeled pair. That pair gets dashes from FillCurrentCells.
            if (current == 0)
                current++;

            for (int i = 0; i < current; i++)
            {
                // row stays null when there are no groups, so FillCurrentCells then applies no
                // group filter.
                if (grpRows.Length > 0)
                    row = grpRows[i].Key;

                // Pair i starts at firstCell + 2 × (step + i). For example, firstCell 5, step 2
                // and i 0 give rows 9 and 10. With a name, D and E are merged separately per pair
                // and E is bold; without one, D:E is merged into one label.
                if (withName)
                {
                    if (!sheet.Cells[string.Format("E{0}:E{1}", firstCell + 2 * (step + i), firstCell + 2 * (step + i) + 1)].Merge)
                        sheet.Cells[string.Format("E{0}:E{1}", firstCell + 2 * (step + i), firstCell + 2 * (step + i) + 1)].Merge = true;
                    if (!sheet.Cells[string.Format("D{0}:D{1}", firstCell + 2 * (step + i), firstCell + 2 * (step + i) + 1)].Merge)
                        sheet.Cells[string.Format("D{0}:D{1}", firstCell + 2 * (step + i), firstCell + 2 * (step + i) + 1)].Merge = true;
                    sheet.Cells[string.Format("E{0}", firstCell + 2 * (step + i))].Style.Font.Bold = true;
                }
                else
                {
                    if (!sheet.Cells[string.Format("D{0}:E{1}", firstCell + 2 * (step + i), firstCell + 2 * (step + i) + 1)].Merge)
                        sheet.Cells[string.Format("D{0}:E{1}", firstCell + 2 * (step + i), firstCell + 2 * (step + i) + 1)].Merge = true;
                }

                sheet.Cells[string.Format("D{0}", firstCell + 2 * (step + i))].Style.Font.Bold = true;
                string count = "";
                // Named types get no count prefix. For other types the first row's Count is used:
                // 3 gives "3x" before the type description, and 0 or 1 gives no prefix.
                if (rows.Count > 0 && !withName)
                {
                    var firstItem = rows.FirstOrDefault();
                    count = firstItem.Count < 2 ? "" : firstItem.Count.ToString() + "x";
                }
                sheet.Cells[string.Format("D{0}", firstCell + 2 * (step + i))].Value = $"{count}{type.GetDescription()}";

                // Currents start at the given column on the pair's first row. The name goes to the
                // E cell only for named types, and the group filter is passed on.
                FillCurrentCells(sheet, rows, firstCell + 2 * (step + i), column, type, pos, withName ? $"E{firstCell + 2 * (step + i)}" : null, row);
            }

            // step is passed by ref, so the caller's counter moves past every pair written here
            // and the next type starts directly below.
            step += current;
        }

        /// <summary>
        /// FillCurrentCells
        /// </summary>
        private void FillCurrentCells(ExcelWorksheet sheet, IList<IIdtnRow> rows, int row, int column = 6, ETypeTerminal? typeTerminal = null, byte? position = null, string nameCell = null, int? gr = null)
        {
            // name is the first row that passes the optional type, group and position filters. A
            // null filter matches everything. If nothing matches, the pair gets dashes instead of
            // currents.
            var name = rows.FirstOrDefault(x =>
                 (!typeTerminal.HasValue || x.Type == typeTerminal.Value) &&
                 (!gr.HasValue || x.Group == gr.Value) &&
                 (!position.HasValue || x.Position == position.Value));

            var column2 = column;

            if (name != null)
            {
                // First row of the pair: maximum currents in green, one cell per row sorted by
                // temperature, from column onward.
                foreach (var item in rows.Where(x =>
                     (!typeTerminal.HasValue || x.Type == typeTerminal.Value) &&
                     (!gr.HasValue || x.Group == gr.Value) &&
                     (!position.HasValue || x.Position == position.Value) &&
                     x.TypeCurrent == ETypeTerminalCurrent.Maximum).OrderBy(x => x.Temperature))
                {
                    var rich = sheet.Cells[row, column2++].RichText.Add(item.Current.ToString());
                    rich.Color = System.Drawing.Color.Green;
                    rich.Bold = false;
                    rich.Italic = false;
                    rich.UnderLine = false;

                    // With a type filter the style follows that type. Without one, for example in
                    // the MinValues pair, each value is styled by its own row's type.
                    if (typeTerminal.HasValue)
                    {
                        if (typeTerminal == ETypeTerminal.SeparatePower || typeTerminal == ETypeTerminal.SeparatePhase)
                        {
                            rich.Bold = true;
                        }
                        else if (typeTerminal == ETypeTerminal.Wire || typeTerminal == ETypeTerminal.VLCable)
                        {
                            rich.Italic = true;
                        }
                        else
                        {
                            rich.UnderLine = true;
                        }
                    }
                    else
                    {
                        if (item.Type == ETypeTerminal.SeparatePower || item.Type == ETypeTerminal.SeparatePhase)
                        {
                            rich.Bold = true;
                        }
                        else if (item.Type == ETypeTerminal.Wire || item.Type == ETypeTerminal.VLCable)
                        {
                            rich.Italic = true;
                        }
                        else
                        {
                            rich.UnderLine = true;
                        }
                    }
                }

                // The second row of the pair starts again at the first column.
                row++;

                column2 = column;

                // x.Type == (typeTerminal ?? x.Type) is true for every row when there is no type
                // filter, so it filters the same way as the first query. The minimum currents go
                // in red.
                foreach (var item in rows.Where(x =>
                     x.Type == (typeTerminal ?? x.Type) &&
                     (!gr.HasValue || x.Group == gr.Value) &&
                     (!position.HasValue || x.Position == position.Value) &&
                     x.TypeCurrent == ETypeTerminalCurrent.Minimum).OrderBy(x => x.Temperature))
                {
                    var rich = sheet.Cells[row, column2++].RichText.Add(item.Current.ToString());
                    rich.Color = System.Drawing.Color.Red;
                    rich.Bold = false;
                    rich.Italic = false;
                    rich.UnderLine = false;

                    if (typeTerminal.HasValue)
                    {
                        if (typeTerminal == ETypeTerminal.SeparatePower || typeTerminal == ETypeTerminal.SeparatePhase)
                        {
                            rich.Bold = true;
                        }
                        else if (typeTerminal == ETypeTerminal.Wire || typeTerminal == ETypeTerminal.VLCable)
                        {
                            rich.Italic = true;
                        }
                        else
                        {
                            rich.UnderLine = true;
                        }
                    }
                    else
                    {
                        if (item.Type == ETypeTerminal.SeparatePower || item.Type == ETypeTerminal.SeparatePhase)
                        {
                            rich.Bold = true;
                        }
                        else if (item.Type == ETypeTerminal.Wire || item.Type == ETypeTerminal.VLCable)
                        {
                            rich.Italic = true;
                        }
                        else
                        {
                            rich.UnderLine = true;
                        }
                    }
                }

                // The name cell, when given, shows the first matching row's Name.
                if (nameCell != null)
                    sheet.Cells[nameCell].Value = name.Name;
            }
            else
            {
                // No match: the name cell and 13 columns on both rows (column to column + 12, for
                // example F to R) get a dash.
                if (nameCell != null)
                    sheet.Cells[nameCell].Value = "—";

                // Arguments are evaluated left to right, so the range starts at the original row
                // and ends at row + 1, while row is left pointing at the second row, as in the
                // branch above.
                sheet.Cells[row, column2, row += 1, column2 + 12].Value = "—";
            }

            // Both branches end with row on the second line. --row moves back to colour the first
            // row's 13 columns green, then ++row colours the second row's columns red.
            sheet.Cells[--row, column2, row, column2 + 12].Style.Font.Color.SetColor(Color.Green);
            sheet.Cells[++row, column2, row, column2 + 12].Style.Font.Color.SetColor(Color.Red);
        }
        #endregion
    }
}
