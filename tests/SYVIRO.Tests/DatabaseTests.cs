/*
 * Sets up a fresh PostgreSQL database once for every class in the Database collection, then tests
 * the migrated schema, the calculation logger and the error and import logs directly through
 * MVLContext. DatabaseFixture takes the connection string from SYVIRO_TEST_DB or a local default
 * and assigns it to the static MVLContext.ConnectionString before creating any context. It then
 * drops the database and migrates it again. The site tests are in the same collection, so they
 * start only after this reset and never run in parallel with these tests.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using MvlHelper;
using SYVIRO.Calculate;
using SYVIRO.Calculate.Logger.Attributes;
using SYVIRO.Models;
using Xunit;

namespace SYVIRO.Tests
{
    /// <summary>
    /// Чистая база PostgreSQL (tools/postgres.sh), схема из миграции проекта
    /// </summary>
    public class DatabaseFixture
    {
        /// <summary>
        /// The environment variable wins; the literal is used only when the variable is unset.
        /// </summary>
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("SYVIRO_TEST_DB")
            ?? "Host=localhost;Database=syviro_test;Username=syviro;Password=syviro";

        public DatabaseFixture()
        {
            // Assigned before the first context is built, since this context and the ones in the
            // tests are created without arguments.
            MVLContext.ConnectionString = ConnectionString;
            using var db = new MVLContext();
            // Dropping first removes rows from earlier runs. Migrate then creates the database and
            // applies every migration, so tests start from the migration's seed rows only.
            db.Database.EnsureDeleted();
            db.Database.Migrate();
        }
    }

    /// <summary>
    /// Binds the name Database to DatabaseFixture; xunit builds the fixture once for all classes
    /// marked with this collection.
    /// </summary>
    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }

    [Collection("Database")]
    public class DatabaseTests
    {
        [Fact]
        public void Migration_CreatesSchemaWithRowsTheCodeNamesById()
        {
            using var db = new MVLContext();
            // No pending migrations means the fixture applied all of them.
            Assert.Empty(db.Database.GetPendingMigrations());
            Assert.Equal(new[] { "Admin", "Calculator", "Estimator" }, db.Roles.OrderBy(x => x.Name).Select(x => x.Name).ToArray());
            // The ids checked here come from GuideHelper constants and a fixed role id. If the
            // seed rows change, code that looks up rows by these ids stops finding them.
            Assert.Contains(db.Roles, x => x.Id == new Guid("D1A69991-21E0-420C-ABF3-3C84BECFF5DF") && x.DisplayName == "Администратор");
            Assert.True(db.Dcs.Any(x => x.Id == GuideHelper.Dc.IA && x.ParentID == null));
            Assert.True(db.TypeAirPolutions.Any(x => x.Id == GuideHelper.TypeAir.NotInclude));
            Assert.True(db.CorrectionFactorWinds.Any(x => x.Id == GuideHelper.TypeTerrainWind.Pue7.PlainFactor.H60));
            Assert.Equal(GuideHelper.AllowDirectory.Pue6, db.TypeTerrainForWind.Single(x => x.Id == GuideHelper.TypeTerrainWind.Pue6.Plain).AllowableDirectoryId);
            Assert.True(db.TypeTerminalEquipments.Any(x => x.Id == GuideHelper.TypeTerminalEquipment.CableLine));
            Assert.True(db.TypeWires.Any(x => x.Id == GuideHelper.WireBrand.AC));
            Assert.True(db.ClaimStatuses.Any(x => x.Id == ClaimStatus.ClaimStatusOpen));
        }

        [Fact]
        public async Task SpanCalculationWithLogging_WritesCalculationAndItsSteps()
        {
            // как в CalculationController: уровень Custom, затем Prog_Test
            var logger = new LoggerCalculateHelper<MVLContext>("Иванов И.И.", "ИА", ELogLevel.Custom);
            logger.Level = ELogLevel.Prog_Test;
            var api = new CalculateApiN<LoggerCalculateHelper<MVLContext>>(logger);
            var span = SpanCalculationTests.Contract(SpanCalculationTests.Span300(SpanCalculationTests.Wire240()), wireHeightAtMiddle: 15);

            api.CalculateSpan(span);
            // SaveSteps writes the gathered log, and a new context below reads back what was
            // stored.
            Assert.True(await logger.SaveSteps());

            using var db = new MVLContext();
            // Matched on method name and user name, so this test's row is found even if other
            // calculations were logged.
            var log = db.CalculateLogs.Include(x => x.Steps).Single(x => x.Method == nameof(CalculateApiN<LoggerCalculateHelper<MVLContext>>.CalculateSpan) && x.UserName == "Иванов И.И.");
            Assert.Equal("Иванов И.И.", log.UserName);
            Assert.Equal(Calculate.Enums.EResultCalculation.Success, log.Result);
            // At least one step from the wire temperature method must have been written.
            Assert.True(db.CalculateStepLogs.Any(x => x.ClassName == "SYVIRO.Calculate.CalculatePart.Wires.WireCalc" && x.Method == "TemperatureWire"));
        }

        [Fact]
        public async Task LoggerAddLog_WritesErrorLogRow()
        {
            // The exception message becomes the stored MessageLog.
            Assert.True(await Logger.AddLogAsync(new InvalidOperationException("Проверка журнала ошибок")));

            using var db = new MVLContext();
            Assert.True(db.Logs.Any(x => x.MessageLog == "Проверка журнала ошибок"));
        }

        [Fact]
        public async Task LoggerAddLogImport_ReportsTheWrittenRow()
        {
            var token = Guid.NewGuid();
            using (var db = new MVLContext())
            {
                // A history row carrying the token is saved first, so the import log call below
                // has a matching UpdateToken.
                db.HistoryImports.Add(new DbCustomLogger.Models.HistoryImport { UpdateToken = token, ImportDate = DateTime.Now, UserName = "admin" });
                db.SaveChanges();
            }

            Assert.True(await Logger.AddLogImportAsync("Провод успешно добавлен", Models.Enums.ETypeImport.Import, Models.Enums.EResultImport.OK, token));
        }
    }
}
