/*
 * Covers the reference tables (wires, voltage classes, terminal equipment and its currents,
 * allowable distances, normative documents and wind factors). Most tests have the administrator
 * post form data and read back grid rows. A few call model code directly, namely IsChange,
 * WireContract.Br and DTN.Update, without going through the site. The helpers Voltage, Wire and
 * Rows keep the form fields in one place. Numbers are sent with both decimal commas and decimal
 * points, and the JSON the tests check shows points.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using SYVIRO.Models;
using SYVIRO.Models.BussinessModels;
using SYVIRO.Models.ContractModels;
using SYVIRO.Models.Enums;
using Xunit;
using static SYVIRO.Tests.SiteFixture;

namespace SYVIRO.Tests
{
    [Collection("Database")]
    public class ReferenceDataTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture _site;

        public ReferenceDataTests(SiteFixture site)
        {
            _site = site;
        }

        private static async Task<string> Voltage(HttpClient client, string value)
        {
            // Each call creates a new voltage class with the given value as its name and returns
            // its id.
            return Id(await Post(client, "/VoltageClass/EditRow", ("Name", value), ("IsDel", "false")));
        }

        /// <summary>
        /// Fifteen field pairs for one wire; with no id the Id field is empty and a new wire is
        /// created, while a given id edits that wire. Decimals mix commas ("31,7") and a point
        /// ("2.16").
        /// </summary>
        private static (string, string)[] Wire(string name, string id = null) => new[]
        {
            ("Id", id ?? ""), ("Name", name), ("TypeWireId", "0f7d2598-88c5-4a6e-bb43-7b30a2cd91e5"), ("SquareAluminiumRated", "240"), ("SquareSteelRated", "32"),
            ("SquareAluminium", "244"), ("SquareSteel", "31,7"), ("Diameter", "2.16"), ("Resistivity20", "0,1182"), ("SpecificMassAluminium", "671"),
            ("SpecificMassSteel", "250"), ("BrakingForce", "75050"), ("EmergencyHeatingTemperature", "90"), ("PermissibleHeatingTemperature", "70"), ("NumberOfCoils", "2")
        };

        /// <summary>
        /// A grid query for page 1 with 20 rows, sorted by name ascending, without deleted rows and
        /// filtered by one column.
        /// </summary>
        private static Task<string> Rows(HttpClient client, string url, string searchCol, string search) =>
            Post(client, url, ("sidx", "name"), ("sord", "asc"), ("page", "1"), ("rows", "20"), ("searchText", search), ("isShowDeleted", "false"), ("searchCol", searchCol));

        [Fact]
        public async Task Wire_AdministratorAddsEditsCalculatesAndRemoves()
        {
            var client = await _site.Admin();

            var id = Id(await Post(client, "/Wire/EditRow", Wire("АС-240/32 тест")));
            // [..^1] drops the last pair, NumberOfCoils, so this edit is posted with 14 fields.
            await Post(client, "/Wire/EditRow", Wire("АС-240/32 тест", id)[..^1]);
            // The diameter was sent as "2.16" and must come back as the number 2.16.
            Assert.Contains("\"diameterWire\":2.16", await Rows(client, "/Wire/LoadRows", "name", "240/32 тест"));

            var calc = await Post(client, "/Wire/ViewRow", ("id", id));
            // The calculated limit must start with a non-zero digit, so it is neither zero nor
            // negative.
            Assert.Matches("\"limWirMax\":[1-9]", calc);

            // The new wire is not used anywhere, so removal must be allowed.
            Assert.Contains("\"result\":true", await client.GetStringAsync($"/Wire/IsApplyDelete?id={id}"));
            await Post(client, "/Wire/RemoveWire", ("ids", id));
            Assert.DoesNotContain(id, await Rows(client, "/Wire/LoadRows", "name", "240/32 тест"));
        }

        [Fact]
        public void Wire_OnlySurfaceTypeChanged_IsAChange()
        {
            var wire = new Wire { Name = "АС-240/32", SurfaceType = Calculate.Enums.ESurfaceTypeWire.Solid };
            // Only SurfaceType differs, and that alone must count as a change.
            Assert.True(wire.IsChange(new Wire { Name = "АС-240/32", SurfaceType = Calculate.Enums.ESurfaceTypeWire.Stranded }));
        }

        [Fact]
        public void WireCoefficients_TemperaturesWithCommaAreInterpolated()
        {
            // Temperatures and coefficients are strings with decimal commas. 55 lies halfway
            // between 20 and 90, so Br gives 0.004 + (55 − 20) / (90 − 20) × 0.001 = 0.0045,
            // compared to 6 decimal places.
            var wire = new WireContract(new Wire { CoeffBr = "[{\"temper\":\"20,0\",\"br\":\"0,004\"},{\"temper\":\"90,0\",\"br\":\"0,005\"}]" });
            Assert.Equal(0.0045f, wire.Br(55), 6);
        }

        [Fact]
        public async Task Wire_IsChangedOnlyByTheAdministrator()
        {
            var client = await _site.User("calculator1");

            // A calculator user must be refused for both edit and removal; the removal id is
            // random, so the refusal comes whether or not such a wire exists.
            Assert.Contains("Операция доступна только администратору системы", await Post(client, "/Wire/EditRow", Wire("Чужой провод")));
            Assert.Contains("Операция доступна только администратору системы", await Post(client, "/Wire/RemoveWire", ("ids", Guid.NewGuid().ToString())));
        }

        [Fact]
        public async Task TerminalEquipment_CurrentsPerTemperatureAreKept()
        {
            var client = await _site.Admin();
            var voltage = await Voltage(client, "111");
            var id = Id(await Post(client, "/Terminal/EditRow", ("Name", "ВГТ-110 тест"), ("A", "2000"), ("VoltageClassId", voltage),
                ("TypeTerminalEquipmentId", "9a0c2925-eaa5-4e41-8b91-7a01a1ea37fb")));
            // This edit has no TypeTerminalEquipmentId; the next one sends it again along with a
            // Description, which the search below expects.
            await Post(client, "/Terminal/EditRow", ("Id", id), ("Name", "ВГТ-110 тест"), ("A", "2000"), ("VoltageClassId", voltage));
            await Post(client, "/Terminal/EditRow", ("Id", id), ("Name", "ВГТ-110 тест"), ("A", "2000"), ("VoltageClassId", voltage),
                ("TypeTerminalEquipmentId", "9a0c2925-eaa5-4e41-8b91-7a01a1ea37fb"), ("Description", "Элегазовый"));

            // ДДТН - без ограничения по времени (12), АДТН на 20 мин (5)
            await Post(client, "/Terminal/SaveCurrentTemperatureRows", ("terminalId", id),
                ("orders[0].Name", "ДДТН"), ("orders[0].TimeId", "12"), ("orders[0].Temp40", "1800"),
                ("orders[1].Name", "АДТН"), ("orders[1].TimeId", "5"), ("orders[1].TempM20", "2500"));
            var currents = await client.GetStringAsync($"/Terminal/LoadCurrentTemperatureRows?terminalId={id}");
            // Only Temp40 was posted for ДДТН, yet temp35 must read 2000, the equipment's A value.
            Assert.Matches("\"name\":\"ДДТН\",\"time\":\"Без ограничения по времени\",\"timeId\":12,.*\"temp35\":2000,\"temp40\":1800", currents);
            Assert.Matches("\"time\":\"20 мин\",\"timeId\":5,\"tempM20\":2500", currents);

            // Rows are filtered both by equipment type and by name text.
            var rows = await Post(client, "/Terminal/LoadTerminalRows", ("sidx", "name"), ("sord", "asc"), ("page", "1"), ("rows", "20"),
                ("searchType", "9a0c2925-eaa5-4e41-8b91-7a01a1ea37fb"), ("searchText", "тест"), ("searchCol", "name"));
            Assert.Contains("\"description\":\"Элегазовый\"", rows);
            await Post(client, "/Terminal/RemoveRow", ("id", id));
            Assert.DoesNotContain(id, await client.GetStringAsync($"/Terminal/LoadTerminalRows?sidx=name&sord=asc&page=1&rows=20&searchType=9a0c2925-eaa5-4e41-8b91-7a01a1ea37fb"));
        }

        [Fact]
        public async Task TerminalEquipment_RemovedMeanwhile_HasAnEmptyCurrentsTable()
        {
            var client = await _site.Admin();
            var id = Id(await Post(client, "/Terminal/EditRow", ("Name", "ВГТ-110 удалённый"), ("A", "2000"), ("VoltageClassId", await Voltage(client, "113")),
                ("TypeTerminalEquipmentId", "9a0c2925-eaa5-4e41-8b91-7a01a1ea37fb")));
            await Post(client, "/Terminal/RemoveRow", ("id", id));

            // Even for a removed id, the table must list the ДДТН row with time id 12 and zero
            // currents.
            Assert.Matches("\"name\":\"ДДТН\",\"time\":\"Без ограничения по времени\",\"timeId\":12,\"tempM20\":0", await client.GetStringAsync($"/Terminal/LoadCurrentTemperatureRows?terminalId={id}"));
        }

        [Fact]
        public void TerminalEquipment_ImportedWithTheSameNameAndOtherCurrent_IsAChange()
        {
            var voltage = Guid.NewGuid();
            var type = Guid.NewGuid();
            var imported = new TerminalEquipment { Name = "ВГТ-110", A = 2500, VoltageClassId = voltage, TypeTerminalEquipmentId = type };
            // Name, voltage class and type are the same; only A differs, 2500 against 2000.
            Assert.True(imported.IsChange(new TerminalEquipment { Name = "ВГТ-110", A = 2000, VoltageClassId = voltage, TypeTerminalEquipmentId = type }, true));
        }

        [Fact]
        public void TerminalCurrents_UpdatedWithoutContext_ChangeTheEquipmentCurrents()
        {
            var terminal = new TerminalEquipment { Id = Guid.NewGuid(), A = 2000 };
            // Before the update there is one ДДТН load: Temp40 at 1800.
            terminal.CurrentLoads.Add(new CurrentLoad { Temperature = ETemperatureTerminal.Temp40, Time = ETimeTerminal.NoTimelimit, Type = ETypeTerminalCurrent.Ddtn, Current = 1800 });

            // The update passes Temp40 at 2000, equal to A, and Temp20 at 2100, with no database
            // context involved.
            DTN.Update<CurrentLoad>(terminal, ETypeTerminalCurrent.Ddtn, new DTN { TimeId = (int)ETimeTerminal.NoTimelimit, Temp40 = 2000, Temp20 = 2100 });
            var current = Assert.Single(terminal.CurrentLoads);
            // Afterwards exactly one load remains, the Temp20 one at 2100; the 1800 entry at
            // Temp40 is gone.
            Assert.Equal((ETemperatureTerminal.Temp20, 2100f), (current.Temperature, current.Current));
        }

        [Fact]
        public async Task AllowableDistances_ShowTheirNormTexts()
        {
            var client = await _site.Admin();
            var voltage = await Voltage(client, "112");
            // A new barrier type, so the rows below can be filtered by its id alone.
            var barrierType = Id(await Post(client, "/TypeBarrier/EditRow", ("SortNumber", "1"), ("Name", "Автодорога тест"), ("IsDel", "false")));
            // диалог заполняется числами с точкой, пользователь вводит с запятой: сохраняются оба
            var id = Id(await Post(client, "/AllowBarrier/EditRow", ("VoltageClassId", voltage), ("TypeBarrierId", barrierType), ("Height", "7.5"),
                ("CurrentNorming", "1"), ("TemperatureNorming", "2")));
            // A height sent as "7.5" is read back as 7.5.
            Assert.Contains("\"height\":7.5", await Rows(client, "/AllowBarrier/LoadRows", "typeBarrier", barrierType));
            // The edit sends the height with a comma, "8,5", which must be stored as 8.5.
            await Post(client, "/AllowBarrier/EditRow", ("Id", id), ("VoltageClassId", voltage), ("TypeBarrierId", barrierType), ("Height", "8,5"),
                ("CurrentNorming", "1"), ("TemperatureNorming", "2"));

            var rows = await Rows(client, "/AllowBarrier/LoadRows", "typeBarrier", barrierType);
            Assert.Contains("\"height\":8.5", rows);
            // The norming codes 1 and 2 posted above must come back with these names.
            Assert.Contains("\"currentNormingName\":\"Без учета токовой нагрузки\"", rows);
            Assert.Contains("\"temperatureNormingName\":\"При температуре воздуха теплого периода с обеспеченностью 0.99\"", rows);
            await Post(client, "/AllowBarrier/RemoveRow", ("id", id));
            Assert.DoesNotContain(id, await Rows(client, "/AllowBarrier/LoadRows", "typeBarrier", barrierType));
        }

        [Fact]
        public async Task NormativeDocument_FileComesBackByteForByte()
        {
            var client = await _site.Admin();
            var content = new byte[300000];
            // The fixed seed makes the 300000 bytes the same on every run.
            new Random(7).NextBytes(content);
            var file = new ByteArrayContent(content);
            file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/pdf");
            // The record goes as JSON text in the "obj" part and the file goes in the "file" part,
            // named gost.pdf.
            var form = new MultipartFormDataContent
            {
                { new StringContent("{\"Id\":\"00000000-0000-0000-0000-000000000000\",\"Name\":\"ГОСТ тест\",\"FullName\":\"Проверка файла\",\"IsDel\":false}"), "obj" },
                { file, "file", "gost.pdf" }
            };
            var saved = await (await client.PostAsync("/AllowDirectory/EditRow", form)).Content.ReadAsStringAsync();
            Assert.Contains("\"success\":true", saved);
            // The file id is taken from the save response as a 36-character Guid.
            var fileId = System.Text.RegularExpressions.Regex.Match(saved, "\"fileId\":\"([0-9a-f-]{36})\"").Groups[1].Value;

            // The download must equal the upload byte for byte.
            Assert.Equal(content, await client.GetByteArrayAsync($"/AllowDirectory/DownloadFile?fileId={fileId}"));
        }

        [Fact]
        public async Task WindFactor_DuplicateHeightIsRefused()
        {
            var client = await _site.Admin();
            const string pue7Plain = "10575571-a8b8-4a08-8bdc-076b5e6ecc59";
            // pue7Plain is a terrain type id used as it stands; the factor is sent with a comma.
            var id = Id(await Post(client, "/FactorTerrainWind/EditRow", ("Height", "100"), ("Factor", "2,1"), ("TypeTerrainForWindId", pue7Plain)));
            // The edit keeps height 100 and changes the factor to "2,15", which is read back as
            // 2.15.
            await Post(client, "/FactorTerrainWind/EditRow", ("Id", id), ("Height", "100"), ("Factor", "2,15"), ("TypeTerrainForWindId", pue7Plain));

            Assert.Contains("\"height\":100,\"factor\":2.15", await client.GetStringAsync($"/FactorTerrainWind/LoadFactorRows?sidx=height&sord=asc&page=1&rows=20&searchType={pue7Plain}"));
            // Without an id, the existing height 100 is a conflict.
            Assert.Equal(HttpStatusCode.Conflict, (await client.GetAsync($"/FactorTerrainWind/IsUniqueHeight?nameObj=100&typeTerrainId={pue7Plain}")).StatusCode);
            // With the record's own id, the same height is accepted, because the record is not
            // counted against itself.
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"/FactorTerrainWind/IsUniqueHeight?nameObj=100&id={id}&typeTerrainId={pue7Plain}")).StatusCode);
        }

        [Fact]
        public async Task WindFactor_UniquenessOfAnEditedRecordWithoutTerrainTypeIsAnswered()
        {
            var client = await _site.Admin();
            await Post(client, "/FactorTerrainWind/EditRow", ("Height", "150"), ("Factor", "2,2"), ("TypeTerrainForWindId", "10575571-a8b8-4a08-8bdc-076b5e6ecc59"));

            // No terrain type is passed and the id matches no record; height 150 exists, so the
            // check must still answer, here with Conflict.
            Assert.Equal(HttpStatusCode.Conflict, (await client.GetAsync($"/FactorTerrainWind/IsUniqueHeight?nameObj=150&id={Guid.NewGuid()}")).StatusCode);
        }
    }
}
