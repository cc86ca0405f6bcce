/*
 * Builds the application's whole PostgreSQL schema and seeds the lookup rows other code expects,
 * through Entity Framework Core's migration pipeline. Up runs in stages: it ensures the dbo
 * schema, creates each table only after every table its foreign keys point at, adds indexes, then
 * inserts seed rows with referenced rows before the rows that refer to them. Down drops the same
 * tables in reverse dependency order, each one only after every table that references it is gone.
 * The two methods share no state. EF Core calls Up to apply this migration and Down to revert it,
 * identifying it by the id in the Migration attribute.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace SYVIRO.Models.Migrations
{
    [DbContext(typeof(MVLContext))]
    [Migration("20211019122545_Initial")]
    public partial class Initial : Migration
    {
        /// <summary>
        /// Applied once to an empty database. The order of the blocks matters in two ways. A
        /// CreateTable whose ForeignKey names a principalTable must follow that table's
        /// CreateTable. An InsertData whose rows carry another table's key must follow the
        /// InsertData that creates the referenced row. If either order is broken, PostgreSQL
        /// rejects the statement and the migration stops partway. Moving, adding or splitting
        /// blocks therefore means rechecking both orders against the foreign keys declared below.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Only AspNetUserRoles passes schema "dbo". Every other CreateTable and CreateIndex
            // here gives no schema, so those objects land in whatever schema the connection
            // resolves by default. EnsureSchema creates dbo only when it is missing, so it
            // succeeds on a database that already has it. It must run before the AspNetUserRoles
            // table is created.
            migrationBuilder.EnsureSchema(
                name: "dbo");

            // Identity role table keyed by a uuid RoleId rather than a string key, with an extra
            // DisplayName column. NormalizedName gets the unique RoleNameIndex further down, so
            // two roles whose names normalise to the same text cannot coexist. ASP.NET Core
            // Identity looks roles up by that normalised form. Name, NormalizedName and
            // DisplayName are each capped at 256 characters, and PostgreSQL raises an error rather
            // than truncating longer input.
            migrationBuilder.CreateTable(
                name: "AspNetRoles",
                columns: table => new
                {
                    RoleId = table.Column<Guid>(type: "uuid", nullable: false),
                    DisplayName = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    Name = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    NormalizedName = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    ConcurrencyStamp = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // RoleId is the column that AspNetRoleClaims and dbo.AspNetUserRoles
                    // reference. Both of those foreign keys cascade, so deleting a role also
                    // removes its claims and every user-role link to it.
                    table.PrimaryKey("PK_AspNetRoles", x => x.RoleId);
                });

            // Header row for one calculation run; CalculateStepLogs rows attach to it through
            // CalculationId. UserName is required and capped at 1024 characters. Method is capped
            // at 256, while Message and Parametrs are unbounded text. Result is a required integer
            // with no lookup table or check, so the database accepts any int value.
            // CalculationTime is timestamp without time zone, so it stores the wall-clock value
            // with no offset.
            migrationBuilder.CreateTable(
                name: "CalculateLogs",
                columns: table => new
                {
                    CalcApiLogId = table.Column<Guid>(type: "uuid", nullable: false),
                    Dc = table.Column<string>(type: "character varying(1024)", maxLength: 1024, nullable: false),
                    UserName = table.Column<string>(type: "character varying(1024)", maxLength: 1024, nullable: false),
                    CalculationTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Message = table.Column<string>(type: "text", nullable: true),
                    Method = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    Parametrs = table.Column<string>(type: "text", nullable: true),
                    Result = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    // Deleting a run here removes all of its CalculateStepLogs rows, because the
                    // foreign key declared on that table cascades from CalcApiLogId.
                    table.PrimaryKey("PK_CalculateLogs", x => x.CalcApiLogId);
                });

            // Attachment store that keeps the file bytes inline in a bytea column, with name and
            // type as unbounded text. All three columns are nullable. An attachment is tied to
            // claims only through the ClaimClaimAttachments join table, so a row here carries no
            // claim key of its own. Several claims can therefore share one attachment row.
            migrationBuilder.CreateTable(
                name: "ClaimAttachments",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Content = table.Column<byte[]>(type: "bytea", nullable: true),
                    Type = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ClaimAttachments", x => x.Id);
                });

            // Lookup of claim categories. SortOrder is required, but no index or constraint makes
            // it unique, so two categories can share an order value. Claims reference this table
            // with cascading delete, so removing a category also removes every claim filed under
            // it.
            migrationBuilder.CreateTable(
                name: "ClaimCategories",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true),
                    SortOrder = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ClaimCategories", x => x.Id);
                });

            // Same shape as ClaimCategories. Claims.ClaimStatusId references it with cascading
            // delete, so hard-deleting a status row also deletes every claim that currently has
            // that status, together with their comments and attachment links.
            migrationBuilder.CreateTable(
                name: "ClaimStatuses",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true),
                    SortOrder = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ClaimStatuses", x => x.Id);
                });

            // Self-referencing hierarchy. A row whose ParentID is null is a root, and a non-null
            // ParentID must match an existing DcId. The seed below inserts exactly one row, with
            // no parent. Name is limited to 150 characters. Users, claims and DcLine rows all hang
            // off this table by DcId.
            migrationBuilder.CreateTable(
                name: "Dcs",
                columns: table => new
                {
                    DcId = table.Column<Guid>(type: "uuid", nullable: false),
                    ParentID = table.Column<Guid>(type: "uuid", nullable: true),
                    Name = table.Column<string>(type: "character varying(150)", maxLength: 150, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Dcs", x => x.DcId);
                    // No onDelete is given, so the default NO ACTION applies. Deleting a row that
                    // still has child rows fails until those children are re-parented or deleted
                    // first. IX_Dcs_ParentID, created later, backs lookups of children by parent
                    // and the check that runs on such a delete.
                    table.ForeignKey(
                        name: "FK_Dcs_Dcs_ParentID",
                        column: x => x.ParentID,
                        principalTable: "Dcs",
                        principalColumn: "DcId");
                });

            // Generic file store with bytes in a bytea column. Name is limited to 256 characters
            // and Type to 64, and any of the three columns may be null.
            // NormativeDocuments.DocumentID references ApplicationFileId with NO ACTION. As a
            // result, a file linked from a normative document cannot be deleted while that link
            // remains.
            migrationBuilder.CreateTable(
                name: "Files",
                columns: table => new
                {
                    ApplicationFileId = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    Type = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: true),
                    Content = table.Column<byte[]>(type: "bytea", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Files", x => x.ApplicationFileId);
                });

            // One row per import run. It is keyed by UpdateToken, a uuid the caller must supply,
            // because no default or identity is declared for it. UserName is required and capped
            // at 1000 characters. Type and Result are plain integers with no lookup or check
            // constraint.
            migrationBuilder.CreateTable(
                name: "HistoryImports",
                columns: table => new
                {
                    UpdateToken = table.Column<Guid>(type: "uuid", nullable: false),
                    ImportDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UserName = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: false),
                    Type = table.Column<int>(type: "integer", nullable: false),
                    Result = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    // ImportLogs.HistoryImportID points at UpdateToken with cascading delete, so
                    // removing an import run removes all of its log lines.
                    table.PrimaryKey("PK_HistoryImports", x => x.UpdateToken);
                });

            // Value is capped at 1024 characters and TypeIgnore is a required integer. ParentID is
            // a nullable uuid with neither a foreign key nor an index, so the database accepts any
            // uuid or null there without checking it against another row.
            migrationBuilder.CreateTable(
                name: "ImportIgnoreSettings",
                columns: table => new
                {
                    ImportIgnoreSettingId = table.Column<Guid>(type: "uuid", nullable: false),
                    Value = table.Column<string>(type: "character varying(1024)", maxLength: 1024, nullable: true),
                    TypeIgnore = table.Column<int>(type: "integer", nullable: false),
                    ParentID = table.Column<Guid>(type: "uuid", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ImportIgnoreSettings", x => x.ImportIgnoreSettingId);
                });

            // ID is generated BY DEFAULT AS IDENTITY. PostgreSQL assigns 1, 2, 3 and so on when an
            // insert omits it, but still accepts an explicit value. An explicit value does not
            // advance the sequence, so writing ID 5 by hand makes the fifth generated insert fail
            // on PK_Logs. MessageLog is capped at 4000 characters and LevelLog at 50, and overlong
            // input raises an error instead of being cut.
            migrationBuilder.CreateTable(
                name: "Logs",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    EventLogType = table.Column<int>(type: "integer", nullable: false),
                    LevelLog = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    MessageLog = table.Column<string>(type: "character varying(4000)", maxLength: 4000, nullable: true),
                    ControllerName = table.Column<string>(type: "text", nullable: true),
                    ExceptionStackTrace = table.Column<string>(type: "text", nullable: true),
                    DateLog = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Logs", x => x.ID);
                });

            // Holds name, value and description settings, each up to 1024 characters and nullable.
            // SettingId is an identity generated by default, with the same explicit-value
            // behaviour as Logs.ID. No index makes Name unique, so the same name can appear in
            // more than one row.
            migrationBuilder.CreateTable(
                name: "Settings",
                columns: table => new
                {
                    SettingId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "character varying(1024)", maxLength: 1024, nullable: true),
                    Value = table.Column<string>(type: "character varying(1024)", maxLength: 1024, nullable: true),
                    Description = table.Column<string>(type: "character varying(1024)", maxLength: 1024, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Settings", x => x.SettingId);
                });

            // Lookup of air pollution types with soft deletion. IsDel defaults to false, so rows
            // inserted without it, including the four seeded rows, start as not deleted.
            // SortNumber is nullable. MeteringConditions.TypeAirPolutionId defaults to the uuid of
            // one of those seeded rows, which makes that default depend on the seed below.
            migrationBuilder.CreateTable(
                name: "TypeAirPolutions",
                columns: table => new
                {
                    TypeAirPolutionId = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "character varying(150)", maxLength: 150, nullable: true),
                    SortNumber = table.Column<int>(type: "integer", nullable: true),
                    IsDel = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TypeAirPolutions", x => x.TypeAirPolutionId);
                });

            // Same lookup shape as TypeAirPolutions. Barriers and AllowableDistanceBarriers both
            // reference it with cascading delete. A hard delete of a type therefore removes every
            // barrier and allowable-distance row of that type, whereas setting IsDel leaves them
            // in place.
            migrationBuilder.CreateTable(
                name: "TypeBarriers",
                columns: table => new
                {
                    TypeBarrierId = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "character varying(150)", maxLength: 150, nullable: true),
                    SortNumber = table.Column<int>(type: "integer", nullable: true),
                    IsDel = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TypeBarriers", x => x.TypeBarrierId);
                });

            // Lookup of terminal equipment types with IsDel but no sort column. TerminalEquipments
            // and ElementTerminalEquipment both cascade from it, so a hard delete reaches placed
            // equipment as well as the catalogue entries. Seven types are seeded below.
            migrationBuilder.CreateTable(
                name: "TypeTerminalEquipments",
                columns: table => new
                {
                    TypeTerminalEquipmentId = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "character varying(150)", maxLength: 150, nullable: true),
                    IsDel = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TypeTerminalEquipments", x => x.TypeTerminalEquipmentId);
                });

            // Terrain types. AllowableDistanceGrounds cascades from this table, but Spans
            // restricts. Hard-deleting a type that any span still uses fails outright, and its
            // ground-distance rows then stay too. No rows are seeded, so spans cannot be inserted
            // until terrain types exist.
            migrationBuilder.CreateTable(
                name: "TypeTerrains",
                columns: table => new
                {
                    TypeTerrainId = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "character varying(150)", maxLength: 150, nullable: true),
                    SortNumber = table.Column<int>(type: "integer", nullable: true),
                    IsDel = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TypeTerrains", x => x.TypeTerrainId);
                });

            // Unlike the other lookups, Name here is required. Brand is a short code of at most 15
            // characters. Wires.TypeWireId is optional and uses NO ACTION, so a type still
            // referenced by a wire cannot be deleted. Sixteen types are seeded below, each with
            // both Brand and Name.
            migrationBuilder.CreateTable(
                name: "TypeWires",
                columns: table => new
                {
                    TypeWireId = table.Column<Guid>(type: "uuid", nullable: false),
                    Brand = table.Column<string>(type: "character varying(15)", maxLength: 15, nullable: true),
                    Name = table.Column<string>(type: "character varying(150)", maxLength: 150, nullable: false),
                    IsDel = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TypeWires", x => x.TypeWireId);
                });

            // Name is a required real, which is a 4-byte float, not text. Lines restrict deletion
            // of a class they use, while AllowableDistanceBarriers, AllowableDistanceGrounds and
            // TerminalEquipments cascade from it. A hard delete therefore succeeds only for a
            // class that no line references, and it then removes that class's distance and
            // equipment rows.
            migrationBuilder.CreateTable(
                name: "VoltageClasses",
                columns: table => new
                {
                    VoltageClassId = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<float>(type: "real", nullable: false),
                    IsDel = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VoltageClasses", x => x.VoltageClassId);
                });

            // Identity role claims with an integer identity key generated by default. RoleId must
            // match an existing AspNetRoles row. IX_AspNetRoleClaims_RoleId, created later,
            // indexes that column for lookups of a role's claims.
            migrationBuilder.CreateTable(
                name: "AspNetRoleClaims",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    RoleId = table.Column<Guid>(type: "uuid", nullable: false),
                    ClaimType = table.Column<string>(type: "text", nullable: true),
                    ClaimValue = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetRoleClaims", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AspNetRoleClaims_AspNetRoles_RoleId",
                        column: x => x.RoleId,
                        principalTable: "AspNetRoles",
                        principalColumn: "RoleId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Per-step detail of a calculation run. CalculationId is required and must already
            // exist in CalculateLogs, so the header row has to be written first, whether earlier
            // or in the same save. ClassName and Method are each capped at 256 characters, while
            // Message and Parametrs are unbounded text. Type is an unconstrained integer.
            migrationBuilder.CreateTable(
                name: "CalculateStepLogs",
                columns: table => new
                {
                    CalcStepLogId = table.Column<Guid>(type: "uuid", nullable: false),
                    CalculationTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ClassName = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    Message = table.Column<string>(type: "text", nullable: true),
                    Method = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    Parametrs = table.Column<string>(type: "text", nullable: true),
                    Type = table.Column<int>(type: "integer", nullable: false),
                    CalculationId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CalculateStepLogs", x => x.CalcStepLogId);
                    table.ForeignKey(
                        name: "FK_CalculateStepLogs_CalculateLogs_CalculationId",
                        column: x => x.CalculationId,
                        principalTable: "CalculateLogs",
                        principalColumn: "CalcApiLogId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Identity user table keyed by a uuid UserId and extended with DateCreate, three name
            // parts and a required DcId. Because DcId is non-null, every user must belong to an
            // existing Dcs row; right after this migration only the single seeded row exists.
            // LockoutEnd is the only column stored with time zone, matching its DateTimeOffset
            // type, whereas DateCreate is stored without.
            migrationBuilder.CreateTable(
                name: "AspNetUsers",
                columns: table => new
                {
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    DateCreate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true),
                    LastName = table.Column<string>(type: "text", nullable: true),
                    MiddleName = table.Column<string>(type: "text", nullable: true),
                    DcId = table.Column<Guid>(type: "uuid", nullable: false),
                    UserName = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    NormalizedUserName = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    Email = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    NormalizedEmail = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    EmailConfirmed = table.Column<bool>(type: "boolean", nullable: false),
                    PasswordHash = table.Column<string>(type: "text", nullable: true),
                    SecurityStamp = table.Column<string>(type: "text", nullable: true),
                    ConcurrencyStamp = table.Column<string>(type: "text", nullable: true),
                    PhoneNumber = table.Column<string>(type: "text", nullable: true),
                    PhoneNumberConfirmed = table.Column<bool>(type: "boolean", nullable: false),
                    TwoFactorEnabled = table.Column<bool>(type: "boolean", nullable: false),
                    LockoutEnd = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: true),
                    LockoutEnabled = table.Column<bool>(type: "boolean", nullable: false),
                    AccessFailedCount = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetUsers", x => x.UserId);
                    // Cascading delete from Dcs: removing a Dcs row also removes its users and,
                    // through their own cascades, their user claims, logins, tokens and role
                    // links.
                    table.ForeignKey(
                        name: "FK_AspNetUsers_Dcs_DcId",
                        column: x => x.DcId,
                        principalTable: "Dcs",
                        principalColumn: "DcId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Reference list of normative documents with an optional link to a stored file through
            // DocumentID. IsDel defaults to false. TypeTerrainForWind.AllowableDistanceDirectoryId
            // points here, so this table's seed has to run before the TypeTerrainForWind seed.
            migrationBuilder.CreateTable(
                name: "NormativeDocuments",
                columns: table => new
                {
                    NormativeDocumentId = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    FullName = table.Column<string>(type: "character varying(512)", maxLength: 512, nullable: true),
                    IsDel = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false),
                    DocumentID = table.Column<Guid>(type: "uuid", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NormativeDocuments", x => x.NormativeDocumentId);
                    // NO ACTION: a Files row linked here cannot be deleted while the link exists.
                    // A null DocumentID means no file is attached, and both seeded documents are
                    // stored that way.
                    table.ForeignKey(
                        name: "FK_NormativeDocuments_Files_DocumentID",
                        column: x => x.DocumentID,
                        principalTable: "Files",
                        principalColumn: "ApplicationFileId");
                });

            // Message lines for an import run. Each line must reference an existing HistoryImports
            // row through HistoryImportID. Message is capped at 1000 characters, and longer text
            // raises an error rather than being trimmed. Type and Result are unconstrained
            // integers, like their counterparts on HistoryImports.
            migrationBuilder.CreateTable(
                name: "ImportLogs",
                columns: table => new
                {
                    ImportLogId = table.Column<Guid>(type: "uuid", nullable: false),
                    Message = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true),
                    Type = table.Column<int>(type: "integer", nullable: false),
                    Result = table.Column<int>(type: "integer", nullable: false),
                    HistoryImportID = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ImportLogs", x => x.ImportLogId);
                    table.ForeignKey(
                        name: "FK_ImportLogs_HistoryImports_HistoryImportID",
                        column: x => x.HistoryImportID,
                        principalTable: "HistoryImports",
                        principalColumn: "UpdateToken",
                        onDelete: ReferentialAction.Cascade);
                });

            // Wire catalogue whose physical parameters are single-precision reals. Most of them
            // are required, while NumberOfCoils, Ksurface, ExternalWiringCount and
            // ExternalWiringDiameter are optional. The two heating columns have database defaults
            // of 90 and 70, which apply only when an insert leaves the column out. CoeffBr is free
            // text and SurfaceType is a plain required integer.
            migrationBuilder.CreateTable(
                name: "Wires",
                columns: table => new
                {
                    WireId = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "character varying(512)", maxLength: 512, nullable: true),
                    SquareSteelRated = table.Column<float>(type: "real", nullable: false),
                    SquareAluminiumRated = table.Column<float>(type: "real", nullable: false),
                    SquareSteel = table.Column<float>(type: "real", nullable: false),
                    SquareAluminium = table.Column<float>(type: "real", nullable: false),
                    Diameter = table.Column<float>(type: "real", nullable: false),
                    Resistivity20 = table.Column<float>(type: "real", nullable: false),
                    SpecificMassAluminium = table.Column<float>(type: "real", nullable: false),
                    SpecificMassSteel = table.Column<float>(type: "real", nullable: false),
                    BrakingForce = table.Column<float>(type: "real", nullable: false),
                    TypeWireId = table.Column<Guid>(type: "uuid", nullable: true),
                    EmergencyHeatingTemperature = table.Column<float>(type: "real", nullable: false, defaultValue: 90f),
                    PermissibleHeatingTemperature = table.Column<float>(type: "real", nullable: false, defaultValue: 70f),
                    NumberOfCoils = table.Column<int>(type: "integer", nullable: true),
                    Ksurface = table.Column<float>(type: "real", nullable: true),
                    CoeffBr = table.Column<string>(type: "text", nullable: true),
                    ExternalWiringCount = table.Column<int>(type: "integer", nullable: true),
                    ExternalWiringDiameter = table.Column<float>(type: "real", nullable: true),
                    SurfaceType = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Wires", x => x.WireId);
                    // TypeWireId is optional and has no onDelete. A wire may therefore have no
                    // type, and a type still used by any wire cannot be deleted.
                    table.ForeignKey(
                        name: "FK_Wire_TypeWire",
                        column: x => x.TypeWireId,
                        principalTable: "TypeWires",
                        principalColumn: "TypeWireId");
                });

            // Allowable distances keyed by a voltage class and barrier type pair. Height,
            // SpanLength and SupportLength are nullable double precision, unlike the real columns
            // used elsewhere. CurrentNorming and TemperatureNorming are required integers with no
            // lookup. Nothing makes the (VoltageClassId, TypeBarrierId) pair unique, so several
            // rows may exist for one pair.
            migrationBuilder.CreateTable(
                name: "AllowableDistanceBarriers",
                columns: table => new
                {
                    AllowableDistanceBarrierId = table.Column<Guid>(type: "uuid", nullable: false),
                    VoltageClassId = table.Column<Guid>(type: "uuid", nullable: false),
                    TypeBarrierId = table.Column<Guid>(type: "uuid", nullable: false),
                    Height = table.Column<double>(type: "double precision", nullable: true),
                    SpanLength = table.Column<double>(type: "double precision", nullable: true),
                    SupportLength = table.Column<double>(type: "double precision", nullable: true),
                    CurrentNorming = table.Column<int>(type: "integer", nullable: false),
                    TemperatureNorming = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    // The key name is singular, PK_AllowableDistanceBarrier, while the table name
                    // is plural. A later migration that drops or renames this key has to use this
                    // exact name.
                    table.PrimaryKey("PK_AllowableDistanceBarrier", x => x.AllowableDistanceBarrierId);
                    // Both foreign keys on this table cascade. Deleting either the barrier type or
                    // the voltage class removes the matching distance rows here.
                    table.ForeignKey(
                        name: "FK_AllowableDistanceBarrier_TypeBarrier",
                        column: x => x.TypeBarrierId,
                        principalTable: "TypeBarriers",
                        principalColumn: "TypeBarrierId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_AllowableDistanceBarrier_VoltageClass",
                        column: x => x.VoltageClassId,
                        principalTable: "VoltageClasses",
                        principalColumn: "VoltageClassId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Mirror of AllowableDistanceBarriers with a terrain type in place of the barrier
            // type. It has the same nullable double columns, the same integer norming columns, no
            // uniqueness on the (TypeTerrainId, VoltageClassId) pair, and a singular key name.
            migrationBuilder.CreateTable(
                name: "AllowableDistanceGrounds",
                columns: table => new
                {
                    AllowableDistanceGroundId = table.Column<Guid>(type: "uuid", nullable: false),
                    Height = table.Column<double>(type: "double precision", nullable: true),
                    SpanLength = table.Column<double>(type: "double precision", nullable: true),
                    SupportLength = table.Column<double>(type: "double precision", nullable: true),
                    TypeTerrainId = table.Column<Guid>(type: "uuid", nullable: false),
                    VoltageClassId = table.Column<Guid>(type: "uuid", nullable: false),
                    CurrentNorming = table.Column<int>(type: "integer", nullable: false),
                    TemperatureNorming = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AllowableDistanceGround", x => x.AllowableDistanceGroundId);
                    // Cascades from TypeTerrains. Spans restrict on the same terrain, however, so
                    // a terrain type still used by a span cannot be deleted, and these rows stay
                    // as well.
                    table.ForeignKey(
                        name: "FK_AllowableDistanceGround_TypeTerrain",
                        column: x => x.TypeTerrainId,
                        principalTable: "TypeTerrains",
                        principalColumn: "TypeTerrainId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_AllowableDistanceGround_VoltageClass",
                        column: x => x.VoltageClassId,
                        principalTable: "VoltageClasses",
                        principalColumn: "VoltageClassId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Power line record. SortNumber defaults through the SQL literal 1 and
            // TypeEquipmentConnection through the value 1; both give 1 on an insert that omits
            // them. UniqueLineID holds at most 10 characters and has no unique index. StateLineID
            // is a required integer with no foreign key. VoltageClassId is required.
            migrationBuilder.CreateTable(
                name: "Lines",
                columns: table => new
                {
                    LineId = table.Column<Guid>(type: "uuid", nullable: false),
                    SortNumber = table.Column<int>(type: "integer", nullable: false, defaultValueSql: "1"),
                    NameFrom = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                    NameTo = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                    UniqueLineID = table.Column<string>(type: "character varying(10)", maxLength: 10, nullable: true),
                    StateLineID = table.Column<int>(type: "integer", nullable: false),
                    TypeEquipmentConnection = table.Column<int>(type: "integer", nullable: false, defaultValue: 1),
                    Name = table.Column<string>(type: "character varying(1024)", maxLength: 1024, nullable: true),
                    VoltageClassId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Lines", x => x.LineId);
                    // Restrict means a voltage class cannot be deleted while any line uses it. The
                    // whole delete fails, so the VoltageClasses cascades to the distance and
                    // equipment tables never run for that class.
                    table.ForeignKey(
                        name: "FK_Line_VoltageClass",
                        column: x => x.VoltageClassId,
                        principalTable: "VoltageClasses",
                        principalColumn: "VoltageClassId",
                        onDelete: ReferentialAction.Restrict);
                });

            // Equipment catalogue entries, each tied to one voltage class and one equipment type.
            // Both links are required and both cascade on delete. Description is capped at 250
            // characters and Name at 150. CurrentsLoad rows cascade from each entry, while
            // ElementTerminalEquipment refers to entries optionally with NO ACTION.
            migrationBuilder.CreateTable(
                name: "TerminalEquipments",
                columns: table => new
                {
                    TerminalEquipmentId = table.Column<Guid>(type: "uuid", nullable: false),
                    Description = table.Column<string>(type: "character varying(250)", maxLength: 250, nullable: true),
                    Name = table.Column<string>(type: "character varying(150)", maxLength: 150, nullable: true),
                    A = table.Column<int>(type: "integer", nullable: false),
                    VoltageClassId = table.Column<Guid>(type: "uuid", nullable: false),
                    TypeTerminalEquipmentId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TerminalEquipments", x => x.TerminalEquipmentId);
                    table.ForeignKey(
                        name: "FK_TerminalEquipment_TypeTerminalEquipment",
                        column: x => x.TypeTerminalEquipmentId,
                        principalTable: "TypeTerminalEquipments",
                        principalColumn: "TypeTerminalEquipmentId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_TerminalEquipments_VoltageClasses_VoltageClassId",
                        column: x => x.VoltageClassId,
                        principalTable: "VoltageClasses",
                        principalColumn: "VoltageClassId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Identity user claims with an integer identity key. Deleting the user cascades to
            // these rows, and IX_AspNetUserClaims_UserId, created later, indexes the owner column.
            migrationBuilder.CreateTable(
                name: "AspNetUserClaims",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    ClaimType = table.Column<string>(type: "text", nullable: true),
                    ClaimValue = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetUserClaims", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AspNetUserClaims_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "UserId",
                        onDelete: ReferentialAction.Cascade);
                });

            // External login records. LoginProvider and ProviderKey are both required text and
            // together form the primary key, so one provider and key pair maps to exactly one
            // user. ProviderDisplayName is optional.
            migrationBuilder.CreateTable(
                name: "AspNetUserLogins",
                columns: table => new
                {
                    LoginProvider = table.Column<string>(type: "text", nullable: false),
                    ProviderKey = table.Column<string>(type: "text", nullable: false),
                    ProviderDisplayName = table.Column<string>(type: "text", nullable: true),
                    UserId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetUserLogins", x => new { x.ProviderKey, x.LoginProvider });
                    // This alternate key covers the same two columns in the opposite order. The
                    // uniqueness it enforces equals the primary key's, and what it adds is a
                    // second index led by LoginProvider. Changing either key's columns means
                    // revisiting the other.
                    table.UniqueConstraint("AK_AspNetUserLogins_LoginProvider_ProviderKey", x => new { x.LoginProvider, x.ProviderKey });
                    table.ForeignKey(
                        name: "FK_AspNetUserLogins_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "UserId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Join table linking users and roles, and the only table placed in the dbo schema
            // created above. Its foreign keys name AspNetRoles and AspNetUsers without a principal
            // schema, so they resolve to the default schema. Down must pass the same schema to
            // drop it.
            migrationBuilder.CreateTable(
                name: "AspNetUserRoles",
                schema: "dbo",
                columns: table => new
                {
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    RoleId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key (RoleId, UserId) means a user holds each role at most
                    // once, and inserting the same pair twice violates it. The alternate key on
                    // (UserId, RoleId) enforces the same rule with UserId first, which gives an
                    // index for finding a user's roles.
                    table.PrimaryKey("PK_AspNetUserRoles", x => new { x.RoleId, x.UserId });
                    table.UniqueConstraint("AK_AspNetUserRoles_UserId_RoleId", x => new { x.UserId, x.RoleId });
                    // Deleting either the role or the user removes the link rows, so neither side
                    // needs manual cleanup of memberships.
                    table.ForeignKey(
                        name: "FK_AspNetUserRoles_AspNetRoles_RoleId",
                        column: x => x.RoleId,
                        principalTable: "AspNetRoles",
                        principalColumn: "RoleId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_AspNetUserRoles_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "UserId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Identity tokens keyed by (UserId, LoginProvider, Name). Each user holds one Value
            // per provider and token name, and writing the same triple again must update the row
            // rather than insert a new one. Value is the only nullable column.
            migrationBuilder.CreateTable(
                name: "AspNetUserTokens",
                columns: table => new
                {
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    LoginProvider = table.Column<string>(type: "text", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: false),
                    Value = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetUserTokens", x => new { x.UserId, x.LoginProvider, x.Name });
                    table.ForeignKey(
                        name: "FK_AspNetUserTokens_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "UserId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Id is the uuid primary key, while Num is a separate integer identity generated by
            // default. Num numbers inserts 1, 2, 3 and so on, independent of the key. Num has no
            // unique index, so an explicitly supplied value could repeat an existing number.
            // DateOpen and DateChange are required, and DateClose is nullable.
            migrationBuilder.CreateTable(
                name: "Claims",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    Num = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    DateOpen = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    DateClose = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    ClaimCategoryId = table.Column<Guid>(type: "uuid", nullable: false),
                    ClaimStatusId = table.Column<Guid>(type: "uuid", nullable: false),
                    DcId = table.Column<Guid>(type: "uuid", nullable: false),
                    Title = table.Column<string>(type: "text", nullable: true),
                    Content = table.Column<string>(type: "text", nullable: true),
                    DateChange = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Claims", x => x.Id);
                    // Restrict on the author: a user who opened any claim cannot be deleted while
                    // that claim exists, even though other user-owned Identity rows cascade.
                    table.ForeignKey(
                        name: "FK_Claims_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "UserId",
                        onDelete: ReferentialAction.Restrict);
                    // Category, status and Dcs deletions all cascade to claims. Each of those
                    // deletes removes the claims under it, and through the cascades declared on
                    // the child tables, their comments and attachment links too.
                    table.ForeignKey(
                        name: "FK_Claims_ClaimCategories_ClaimCategoryId",
                        column: x => x.ClaimCategoryId,
                        principalTable: "ClaimCategories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Claims_ClaimStatuses_ClaimStatusId",
                        column: x => x.ClaimStatusId,
                        principalTable: "ClaimStatuses",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Claims_Dcs_DcId",
                        column: x => x.DcId,
                        principalTable: "Dcs",
                        principalColumn: "DcId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Wind terrain types tied to a normative document. Name is required and capped at 256
            // characters. SortNumber is nullable with an SQL default of 1. AllowableDirectoryId is
            // a required uuid with no foreign key or index, so the database does not check it.
            // AllowableDistanceDirectoryId is the column linked to NormativeDocuments, and the
            // seed fills both columns with the same document id.
            migrationBuilder.CreateTable(
                name: "TypeTerrainForWind",
                columns: table => new
                {
                    TypeTerrainForWindId = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: false),
                    SortNumber = table.Column<int>(type: "integer", nullable: true, defaultValueSql: "1"),
                    IsDel = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false),
                    AllowableDirectoryId = table.Column<Guid>(type: "uuid", nullable: false),
                    AllowableDistanceDirectoryId = table.Column<Guid>(type: "uuid", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TypeTerrainForWind", x => x.TypeTerrainForWindId);
                    // The name ends in "~" because it has been cut to PostgreSQL's 63-character
                    // identifier limit. Any later migration that drops or renames this key must
                    // use the text exactly as written here.
                    table.ForeignKey(
                        name: "FK_TypeTerrainForWind_NormativeDocuments_AllowableDistanceDire~",
                        column: x => x.AllowableDistanceDirectoryId,
                        principalTable: "NormativeDocuments",
                        principalColumn: "NormativeDocumentId");
                });

            // Many-to-many join between Dcs and Lines that carries a per-Dcs SortNumber. The
            // composite key (DcID, LineId) lets a line appear once under each Dcs row. The unique
            // index IX_DcLine_DcID_SortNumber below also stops two lines in the same Dcs from
            // sharing a SortNumber.
            migrationBuilder.CreateTable(
                name: "DcLine",
                columns: table => new
                {
                    DcID = table.Column<Guid>(type: "uuid", nullable: false),
                    LineId = table.Column<Guid>(type: "uuid", nullable: false),
                    SortNumber = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DcLine", x => new { x.DcID, x.LineId });
                    table.ForeignKey(
                        name: "FK_DcLine_Dcs_DcID",
                        column: x => x.DcID,
                        principalTable: "Dcs",
                        principalColumn: "DcId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DcLine_Lines_LineId",
                        column: x => x.LineId,
                        principalTable: "Lines",
                        principalColumn: "LineId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Current entries for a terminal equipment entry, each with a real Current and integer
            // Temperature, Time and Type values. The foreign key's name does not follow the table
            // name, so later migrations must reference FK_CurrentLoadMaximum_TerminalEquipment as
            // written.
            migrationBuilder.CreateTable(
                name: "CurrentsLoad",
                columns: table => new
                {
                    CurrentLoadId = table.Column<Guid>(type: "uuid", nullable: false),
                    Current = table.Column<float>(type: "real", nullable: false),
                    Temperature = table.Column<int>(type: "integer", nullable: false),
                    Time = table.Column<int>(type: "integer", nullable: false),
                    Type = table.Column<int>(type: "integer", nullable: false),
                    TerminalEquipmentId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CurrentsLoad", x => x.CurrentLoadId);
                    table.ForeignKey(
                        name: "FK_CurrentLoadMaximum_TerminalEquipment",
                        column: x => x.TerminalEquipmentId,
                        principalTable: "TerminalEquipments",
                        principalColumn: "TerminalEquipmentId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Equipment placed on a line. Count defaults to 1, and IsWork defaults through the SQL
            // literal 'TRUE', which PostgreSQL casts to boolean true. LineId and
            // TypeTerminalEquipmentId are required, while the specific TerminalEquipmentId and
            // WireId are optional. Name and CodeWorkplace are each capped at 255 characters.
            migrationBuilder.CreateTable(
                name: "ElementTerminalEquipment",
                columns: table => new
                {
                    ElementTerminalEquipmentId = table.Column<Guid>(type: "uuid", nullable: false),
                    Position = table.Column<int>(type: "integer", nullable: false),
                    Group = table.Column<int>(type: "integer", nullable: false),
                    Count = table.Column<int>(type: "integer", nullable: false, defaultValue: 1),
                    Name = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                    CodeWorkplace = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                    IsWork = table.Column<bool>(type: "boolean", nullable: false, defaultValueSql: "'TRUE'"),
                    LineId = table.Column<Guid>(type: "uuid", nullable: false),
                    TypeTerminalEquipmentId = table.Column<Guid>(type: "uuid", nullable: false),
                    TerminalEquipmentId = table.Column<Guid>(type: "uuid", nullable: true),
                    WireId = table.Column<Guid>(type: "uuid", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ElementTerminalEquipment", x => x.ElementTerminalEquipmentId);
                    // Deleting a line removes its equipment rows, and so does deleting the
                    // equipment type through the cascade further down.
                    table.ForeignKey(
                        name: "FK_ElementTerminalEquipment_Line",
                        column: x => x.LineId,
                        principalTable: "Lines",
                        principalColumn: "LineId",
                        onDelete: ReferentialAction.Cascade);
                    // No onDelete: a catalogue entry referenced here cannot be deleted until those
                    // references are cleared or their rows removed. The same applies to the Wires
                    // link below.
                    table.ForeignKey(
                        name: "FK_ElementTerminalEquipment_TerminalEquipment",
                        column: x => x.TerminalEquipmentId,
                        principalTable: "TerminalEquipments",
                        principalColumn: "TerminalEquipmentId");
                    // Another name cut to 63 characters with a trailing "~". It must be used
                    // verbatim by any migration that touches this foreign key.
                    table.ForeignKey(
                        name: "FK_ElementTerminalEquipment_TypeTerminalEquipments_TypeTermina~",
                        column: x => x.TypeTerminalEquipmentId,
                        principalTable: "TypeTerminalEquipments",
                        principalColumn: "TypeTerminalEquipmentId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ElementTerminalEquipment_Wires_WireId",
                        column: x => x.WireId,
                        principalTable: "Wires",
                        principalColumn: "WireId");
                });

            // Join table whose composite key (ClaimId, ClaimAttachmentId) lets an attachment be
            // linked to a claim once. Both keys cascade, so deleting a claim removes only its link
            // rows. The ClaimAttachments rows themselves stay in place.
            migrationBuilder.CreateTable(
                name: "ClaimClaimAttachments",
                columns: table => new
                {
                    ClaimId = table.Column<Guid>(type: "uuid", nullable: false),
                    ClaimAttachmentId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ClaimClaimAttachments", x => new { x.ClaimId, x.ClaimAttachmentId });
                    table.ForeignKey(
                        name: "FK_ClaimClaimAttachments_ClaimAttachments_ClaimAttachmentId",
                        column: x => x.ClaimAttachmentId,
                        principalTable: "ClaimAttachments",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ClaimClaimAttachments_Claims_ClaimId",
                        column: x => x.ClaimId,
                        principalTable: "Claims",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Comments on a claim by a user. Deleting a claim cascades to its comments, while the
            // author link restricts. A user who has commented cannot be deleted while those
            // comments exist.
            migrationBuilder.CreateTable(
                name: "ClaimCommentaries",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    ClaimId = table.Column<Guid>(type: "uuid", nullable: false),
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    Date = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Content = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ClaimCommentaries", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ClaimCommentaries_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "UserId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_ClaimCommentaries_Claims_ClaimId",
                        column: x => x.ClaimId,
                        principalTable: "Claims",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Height and factor pairs for each wind terrain type, both stored as real. Restrict on
            // TypeTerrainForWindId means a terrain type that still has factors cannot be deleted
            // until they are removed. Nothing makes a height unique within one terrain type.
            migrationBuilder.CreateTable(
                name: "CorrectionFactorWinds",
                columns: table => new
                {
                    CorrectionFactorWindId = table.Column<Guid>(type: "uuid", nullable: false),
                    Height = table.Column<float>(type: "real", nullable: false),
                    Factor = table.Column<float>(type: "real", nullable: false),
                    TypeTerrainForWindId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CorrectionFactorWinds", x => x.CorrectionFactorWindId);
                    table.ForeignKey(
                        name: "FK_CorrectionFactorWind_TypeTerrainForWind",
                        column: x => x.TypeTerrainForWindId,
                        principalTable: "TypeTerrainForWind",
                        principalColumn: "TypeTerrainForWindId",
                        onDelete: ReferentialAction.Restrict);
                });

            // Span between two supports on a line. The support numbers are required strings of up
            // to 50 characters, and the geometry and climate values are required reals or
            // integers. TypeTerrainForWindID defaults to a fixed uuid equal to the first seeded
            // TypeTerrainForWind row, so an insert that omits it links to that row. The default
            // only satisfies the foreign key while that row exists.
            migrationBuilder.CreateTable(
                name: "Spans",
                columns: table => new
                {
                    SpanId = table.Column<Guid>(type: "uuid", nullable: false),
                    NumberSupport1 = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: false),
                    NumberSupport2 = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: false),
                    CountWire = table.Column<int>(type: "integer", nullable: false),
                    LengthSpan = table.Column<float>(type: "real", nullable: false),
                    Altitude1 = table.Column<float>(type: "real", nullable: false),
                    Altitude2 = table.Column<float>(type: "real", nullable: false),
                    HeightSupport1 = table.Column<float>(type: "real", nullable: false),
                    HeightSupport2 = table.Column<float>(type: "real", nullable: false),
                    OrientationSpan = table.Column<float>(type: "real", nullable: false),
                    GeographicLatitude = table.Column<float>(type: "real", nullable: false),
                    IndexAreaIce = table.Column<int>(type: "integer", nullable: false),
                    IndexAreaDownWind = table.Column<int>(type: "integer", nullable: false),
                    SortNumber = table.Column<int>(type: "integer", nullable: false, defaultValueSql: "1"),
                    Phase = table.Column<string>(type: "character varying(10)", maxLength: 10, nullable: true),
                    LineId = table.Column<Guid>(type: "uuid", nullable: false),
                    WireId = table.Column<Guid>(type: "uuid", nullable: false),
                    TypeTerrainId = table.Column<Guid>(type: "uuid", nullable: false),
                    TypeTerrainForWindID = table.Column<Guid>(type: "uuid", nullable: false, defaultValueSql: "'d5207af3-d314-48ed-b903-63b2e3978ff4'"),
                    TemperatureNormingValue = table.Column<float>(type: "real", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Spans", x => x.SpanId);
                    // Deleting a line removes its spans. Through the cascades on
                    // MeteringConditions, Reliefs, Barriers and PointBuildingSpan, the whole
                    // subtree measured under those spans goes with them.
                    table.ForeignKey(
                        name: "FK_Span_Line",
                        column: x => x.LineId,
                        principalTable: "Lines",
                        principalColumn: "LineId",
                        onDelete: ReferentialAction.Cascade);
                    // Terrain, wind terrain and wire all restrict. Any of those rows in use by a
                    // span cannot be deleted, and the same protects the seeded default wind
                    // terrain row.
                    table.ForeignKey(
                        name: "FK_Span_TypeTerrain",
                        column: x => x.TypeTerrainId,
                        principalTable: "TypeTerrains",
                        principalColumn: "TypeTerrainId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Span_TypeTerrainForWind",
                        column: x => x.TypeTerrainForWindID,
                        principalTable: "TypeTerrainForWind",
                        principalColumn: "TypeTerrainForWindId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Span_Wire",
                        column: x => x.WireId,
                        principalTable: "Wires",
                        principalColumn: "WireId",
                        onDelete: ReferentialAction.Restrict);
                });

            // Measurement snapshot for a span. Using defaults to true through 'TRUE' and
            // TensionWire to 0 through '0'. TypeAirPolutionId defaults to a uuid written in upper
            // case, and PostgreSQL's uuid input ignores case, so it equals the fourth seeded
            // TypeAirPolutions row. LocalOverheating is the only nullable measurement.
            migrationBuilder.CreateTable(
                name: "MeteringConditions",
                columns: table => new
                {
                    MeteringConditionId = table.Column<Guid>(type: "uuid", nullable: false),
                    DateMetering = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Curent = table.Column<float>(type: "real", nullable: false),
                    WireTemperature = table.Column<float>(type: "real", nullable: false),
                    AirTemperature = table.Column<float>(type: "real", nullable: false),
                    WindSpeed = table.Column<float>(type: "real", nullable: false),
                    WindDirection = table.Column<float>(type: "real", nullable: false),
                    Using = table.Column<bool>(type: "boolean", nullable: false, defaultValueSql: "'TRUE'"),
                    SpanId = table.Column<Guid>(type: "uuid", nullable: false),
                    TensionWire = table.Column<float>(type: "real", nullable: false, defaultValueSql: "'0'"),
                    TypeAirPolutionId = table.Column<Guid>(type: "uuid", nullable: false, defaultValueSql: "'E2A2DBC7-30BA-41EF-8C14-6AB369BF6869'"),
                    LocalOverheating = table.Column<float>(type: "real", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MeteringConditions", x => x.MeteringConditionId);
                    table.ForeignKey(
                        name: "FK_MeteringConditions_Span",
                        column: x => x.SpanId,
                        principalTable: "Spans",
                        principalColumn: "SpanId",
                        onDelete: ReferentialAction.Cascade);
                    // Restrict: a pollution type referenced by any measurement cannot be deleted.
                    // This also keeps the seeded default row present as long as measurements rely
                    // on it.
                    table.ForeignKey(
                        name: "FK_MeteringConditions_TypeAirPolution",
                        column: x => x.TypeAirPolutionId,
                        principalTable: "TypeAirPolutions",
                        principalColumn: "TypeAirPolutionId",
                        onDelete: ReferentialAction.Restrict);
                });

            // Distance and height points for a span, both required reals. Deleting the span
            // removes them. Barriers may refer to a relief point optionally.
            migrationBuilder.CreateTable(
                name: "Reliefs",
                columns: table => new
                {
                    ReliefId = table.Column<Guid>(type: "uuid", nullable: false),
                    Distance = table.Column<float>(type: "real", nullable: false),
                    Height = table.Column<float>(type: "real", nullable: false),
                    SpanId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Reliefs", x => x.ReliefId);
                    table.ForeignKey(
                        name: "FK_Relief_Span",
                        column: x => x.SpanId,
                        principalTable: "Spans",
                        principalColumn: "SpanId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Points tied to one measurement through MeteringConditionsId. That column name is
            // plural while the principal column, MeteringConditionId, is singular. Deleting the
            // measurement removes its points.
            migrationBuilder.CreateTable(
                name: "PointBuildingSpan",
                columns: table => new
                {
                    PointBuildingSpanId = table.Column<Guid>(type: "uuid", nullable: false),
                    Distance = table.Column<float>(type: "real", nullable: false),
                    Height = table.Column<float>(type: "real", nullable: false),
                    Altitude = table.Column<float>(type: "real", nullable: false),
                    MeteringConditionsId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PointBuildingSpan", x => x.PointBuildingSpanId);
                    table.ForeignKey(
                        name: "FK_PointBuildingSpan_MeteringConditions",
                        column: x => x.MeteringConditionsId,
                        principalTable: "MeteringConditions",
                        principalColumn: "MeteringConditionId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Obstacles in a span with required distance, height, altitude and total-height
            // values. ReliefId is optional, and SpanId and TypeBarrierId are required. Deleting
            // the span or the barrier type removes the barrier.
            migrationBuilder.CreateTable(
                name: "Barriers",
                columns: table => new
                {
                    BarrierId = table.Column<Guid>(type: "uuid", nullable: false),
                    DistanceBarrier = table.Column<float>(type: "real", nullable: false),
                    HeightBarrier = table.Column<float>(type: "real", nullable: false),
                    Altitude = table.Column<float>(type: "real", nullable: false),
                    TotalHeight = table.Column<float>(type: "real", nullable: false),
                    WireToBarrierHeight = table.Column<float>(type: "real", nullable: false),
                    ReliefId = table.Column<Guid>(type: "uuid", nullable: true),
                    SpanId = table.Column<Guid>(type: "uuid", nullable: false),
                    TypeBarrierId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Barriers", x => x.BarrierId);
                    // No onDelete on the relief link. Deleting a single relief point that a
                    // barrier still references fails until the barrier's ReliefId is cleared or
                    // the barrier is removed.
                    table.ForeignKey(
                        name: "FK_Barrier_Relief",
                        column: x => x.ReliefId,
                        principalTable: "Reliefs",
                        principalColumn: "ReliefId");
                    table.ForeignKey(
                        name: "FK_Barrier_Span",
                        column: x => x.SpanId,
                        principalTable: "Spans",
                        principalColumn: "SpanId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Barrier_TypeBarrier",
                        column: x => x.TypeBarrierId,
                        principalTable: "TypeBarriers",
                        principalColumn: "TypeBarrierId",
                        onDelete: ReferentialAction.Cascade);
                });

            // PostgreSQL does not index the referencing side of a foreign key by itself. These
            // indexes back joins from the dependent side and the lookups that run when a
            // referenced row is deleted or its key is updated.
            migrationBuilder.CreateIndex(
                name: "IX_AllowableDistanceBarriers_TypeBarrierId",
                table: "AllowableDistanceBarriers",
                column: "TypeBarrierId");

            migrationBuilder.CreateIndex(
                name: "IX_AllowableDistanceBarriers_VoltageClassId",
                table: "AllowableDistanceBarriers",
                column: "VoltageClassId");

            migrationBuilder.CreateIndex(
                name: "IX_AllowableDistanceGrounds_TypeTerrainId",
                table: "AllowableDistanceGrounds",
                column: "TypeTerrainId");

            migrationBuilder.CreateIndex(
                name: "IX_AllowableDistanceGrounds_VoltageClassId",
                table: "AllowableDistanceGrounds",
                column: "VoltageClassId");

            migrationBuilder.CreateIndex(
                name: "IX_AspNetRoleClaims_RoleId",
                table: "AspNetRoleClaims",
                column: "RoleId");

            // Unique on NormalizedName. PostgreSQL treats nulls as distinct in a unique index, so
            // several roles with a null NormalizedName can coexist, while two non-null equal
            // values cannot.
            migrationBuilder.CreateIndex(
                name: "RoleNameIndex",
                table: "AspNetRoles",
                column: "NormalizedName",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AspNetUserClaims_UserId",
                table: "AspNetUserClaims",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_AspNetUserLogins_UserId",
                table: "AspNetUserLogins",
                column: "UserId");

            // Not unique, so two users may share a normalised email at the database level. Only
            // NormalizedUserName below is forced unique.
            migrationBuilder.CreateIndex(
                name: "EmailIndex",
                table: "AspNetUsers",
                column: "NormalizedEmail");

            migrationBuilder.CreateIndex(
                name: "IX_AspNetUsers_DcId",
                table: "AspNetUsers",
                column: "DcId");

            // Unique on NormalizedUserName. As with roles, rows with null values here are not
            // blocked by the index.
            migrationBuilder.CreateIndex(
                name: "UserNameIndex",
                table: "AspNetUsers",
                column: "NormalizedUserName",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Barriers_ReliefId",
                table: "Barriers",
                column: "ReliefId");

            migrationBuilder.CreateIndex(
                name: "IX_Barriers_SpanId",
                table: "Barriers",
                column: "SpanId");

            migrationBuilder.CreateIndex(
                name: "IX_Barriers_TypeBarrierId",
                table: "Barriers",
                column: "TypeBarrierId");

            migrationBuilder.CreateIndex(
                name: "IX_CalculateStepLogs_CalculationId",
                table: "CalculateStepLogs",
                column: "CalculationId");

            migrationBuilder.CreateIndex(
                name: "IX_ClaimClaimAttachments_ClaimAttachmentId",
                table: "ClaimClaimAttachments",
                column: "ClaimAttachmentId");

            migrationBuilder.CreateIndex(
                name: "IX_ClaimCommentaries_ClaimId",
                table: "ClaimCommentaries",
                column: "ClaimId");

            migrationBuilder.CreateIndex(
                name: "IX_ClaimCommentaries_UserId",
                table: "ClaimCommentaries",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_Claims_ClaimCategoryId",
                table: "Claims",
                column: "ClaimCategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_Claims_ClaimStatusId",
                table: "Claims",
                column: "ClaimStatusId");

            migrationBuilder.CreateIndex(
                name: "IX_Claims_DcId",
                table: "Claims",
                column: "DcId");

            migrationBuilder.CreateIndex(
                name: "IX_Claims_UserId",
                table: "Claims",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_CorrectionFactorWinds_TypeTerrainForWindId",
                table: "CorrectionFactorWinds",
                column: "TypeTerrainForWindId");

            migrationBuilder.CreateIndex(
                name: "IX_CurrentsLoad_TerminalEquipmentId",
                table: "CurrentsLoad",
                column: "TerminalEquipmentId");

            // With rows (D, L1, 1) and (D, L2, 2), inserting (D, L3, 2) fails, while (E, L3, 2)
            // succeeds because the index is scoped by DcID. The index is not deferrable, so
            // swapping two lines' numbers in place can collide. Moving one line through an unused
            // number first avoids that.
            migrationBuilder.CreateIndex(
                name: "IX_DcLine_DcID_SortNumber",
                table: "DcLine",
                columns: new[] { "DcID", "SortNumber" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_DcLine_LineId",
                table: "DcLine",
                column: "LineId");

            // Index on the self-reference, used to find a row's children and to check for them
            // when a parent is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_Dcs_ParentID",
                table: "Dcs",
                column: "ParentID");

            migrationBuilder.CreateIndex(
                name: "IX_ElementTerminalEquipment_LineId",
                table: "ElementTerminalEquipment",
                column: "LineId");

            migrationBuilder.CreateIndex(
                name: "IX_ElementTerminalEquipment_TerminalEquipmentId",
                table: "ElementTerminalEquipment",
                column: "TerminalEquipmentId");

            migrationBuilder.CreateIndex(
                name: "IX_ElementTerminalEquipment_TypeTerminalEquipmentId",
                table: "ElementTerminalEquipment",
                column: "TypeTerminalEquipmentId");

            migrationBuilder.CreateIndex(
                name: "IX_ElementTerminalEquipment_WireId",
                table: "ElementTerminalEquipment",
                column: "WireId");

            migrationBuilder.CreateIndex(
                name: "IX_ImportLogs_HistoryImportID",
                table: "ImportLogs",
                column: "HistoryImportID");

            migrationBuilder.CreateIndex(
                name: "IX_Lines_VoltageClassId",
                table: "Lines",
                column: "VoltageClassId");

            migrationBuilder.CreateIndex(
                name: "IX_MeteringConditions_SpanId",
                table: "MeteringConditions",
                column: "SpanId");

            migrationBuilder.CreateIndex(
                name: "IX_MeteringConditions_TypeAirPolutionId",
                table: "MeteringConditions",
                column: "TypeAirPolutionId");

            migrationBuilder.CreateIndex(
                name: "IX_NormativeDocuments_DocumentID",
                table: "NormativeDocuments",
                column: "DocumentID");

            migrationBuilder.CreateIndex(
                name: "IX_PointBuildingSpan_MeteringConditionsId",
                table: "PointBuildingSpan",
                column: "MeteringConditionsId");

            migrationBuilder.CreateIndex(
                name: "IX_Reliefs_SpanId",
                table: "Reliefs",
                column: "SpanId");

            // Four indexes on the span foreign keys. The three restricting ones are checked on
            // every delete of a wire, terrain or wind terrain row.
            migrationBuilder.CreateIndex(
                name: "IX_Spans_LineId",
                table: "Spans",
                column: "LineId");

            migrationBuilder.CreateIndex(
                name: "IX_Spans_TypeTerrainForWindID",
                table: "Spans",
                column: "TypeTerrainForWindID");

            migrationBuilder.CreateIndex(
                name: "IX_Spans_TypeTerrainId",
                table: "Spans",
                column: "TypeTerrainId");

            migrationBuilder.CreateIndex(
                name: "IX_Spans_WireId",
                table: "Spans",
                column: "WireId");

            migrationBuilder.CreateIndex(
                name: "IX_TerminalEquipments_TypeTerminalEquipmentId",
                table: "TerminalEquipments",
                column: "TypeTerminalEquipmentId");

            migrationBuilder.CreateIndex(
                name: "IX_TerminalEquipments_VoltageClassId",
                table: "TerminalEquipments",
                column: "VoltageClassId");

            // Only AllowableDistanceDirectoryId is indexed. AllowableDirectoryId has neither a
            // foreign key nor an index.
            migrationBuilder.CreateIndex(
                name: "IX_TypeTerrainForWind_AllowableDistanceDirectoryId",
                table: "TypeTerrainForWind",
                column: "AllowableDistanceDirectoryId");

            migrationBuilder.CreateIndex(
                name: "IX_Wires_TypeWireId",
                table: "Wires",
                column: "TypeWireId");

            // Строки, к которым код обращается по фиксированным идентификаторам (GuideHelper, ClaimStatus)
            migrationBuilder.InsertData(
                table: "AspNetRoles",
                columns: new[] { "RoleId", "Name", "NormalizedName", "DisplayName", "ConcurrencyStamp" },
                values: new object[,]
                {
                    { new Guid("d1a69991-21e0-420c-abf3-3c84becff5df"), "Admin", "ADMIN", "Администратор", "d1a69991-21e0-420c-abf3-3c84becff5df" },
                    { new Guid("0bc1da6f-a271-4393-bb71-6319773ce77b"), "Calculator", "CALCULATOR", "Расчётчик", "0bc1da6f-a271-4393-bb71-6319773ce77b" },
                    { new Guid("fd6886d2-5a3e-4125-943a-fc76e4b26fe1"), "Estimator", "ESTIMATOR", "Замерщик", "fd6886d2-5a3e-4125-943a-fc76e4b26fe1" }
                });

            // The single root Dcs row, with ParentID left null. Because AspNetUsers.DcId is
            // required, users created before any other Dcs rows exist have to reference this one.
            migrationBuilder.InsertData(
                table: "Dcs",
                columns: new[] { "DcId", "Name" },
                values: new object[,]
                {
                    { new Guid("5d311666-baee-4be4-b272-eed49e857548"), "Исполнительный аппарат" }
                });

            // Four rows with SortNumber 1 to 4, IsDel taking its default of false. The fourth
            // row's id is the MeteringConditions.TypeAirPolutionId default, so deleting or
            // re-keying it breaks inserts that omit that column.
            migrationBuilder.InsertData(
                table: "TypeAirPolutions",
                columns: new[] { "TypeAirPolutionId", "Name", "SortNumber" },
                values: new object[,]
                {
                    { new Guid("8d0a2f37-0c55-4472-8967-c2f6a39d537c"), "Чистая атмосфера", 1 },
                    { new Guid("bc7cf788-1b24-4dd0-a90e-3ec62ae64b6a"), "Атмосфера промышленного города", 2 },
                    { new Guid("471a626a-20f5-4fa4-81c7-8e62dc79c905"), "Загрязнённая атмосфера", 3 },
                    { new Guid("e2a2dbc7-30ba-41ef-8c14-6ab369bf6869"), "Не учитывается", 4 }
                });

            // Two documents with DocumentID left null, so no Files row is needed. They must exist
            // before the TypeTerrainForWind rows below reference them.
            migrationBuilder.InsertData(
                table: "NormativeDocuments",
                columns: new[] { "NormativeDocumentId", "Name", "FullName" },
                values: new object[,]
                {
                    { new Guid("5d92fa81-9ca1-45e7-97e8-7894ba72183a"), "ПУЭ-6", "Правила устройства электроустановок. Издание 6" },
                    { new Guid("bc8bb17f-a631-4bef-abf3-594ee6f03bc6"), "ПУЭ-7", "Правила устройства электроустановок. Издание 7" }
                });

            // Two rows, each pointing both directory columns at one document: the first row at the
            // first seeded document and the second at the second. The first row's id is the
            // Spans.TypeTerrainForWindID default.
            migrationBuilder.InsertData(
                table: "TypeTerrainForWind",
                columns: new[] { "TypeTerrainForWindId", "Name", "SortNumber", "AllowableDirectoryId", "AllowableDistanceDirectoryId" },
                values: new object[,]
                {
                    { new Guid("d5207af3-d314-48ed-b903-63b2e3978ff4"), "Равнинная местность (ПУЭ-6)", 1, new Guid("5d92fa81-9ca1-45e7-97e8-7894ba72183a"), new Guid("5d92fa81-9ca1-45e7-97e8-7894ba72183a") },
                    { new Guid("10575571-a8b8-4a08-8bdc-076b5e6ecc59"), "Равнинная местность (ПУЭ-7)", 2, new Guid("bc8bb17f-a631-4bef-abf3-594ee6f03bc6"), new Guid("bc8bb17f-a631-4bef-abf3-594ee6f03bc6") }
                });

            // Runs after the TypeTerrainForWind seed because of its foreign key. The first terrain
            // type gets seven pairs, heights 10 to 60 with factors 1, 1, 1.25, 1.4, 1.55, 1.65 and
            // 1.75. The second gets four pairs: 15 at 1, 20 at 1.25, 40 at 1.5 and 60 at 1.7. The
            // ids differ only in their last digits, so new rows need uuids that do not repeat
            // them.
            migrationBuilder.InsertData(
                table: "CorrectionFactorWinds",
                columns: new[] { "CorrectionFactorWindId", "Height", "Factor", "TypeTerrainForWindId" },
                values: new object[,]
                {
                    { new Guid("1cef40d7-a29a-492d-8e98-1f9b9f7c6754"), 10f, 1f, new Guid("d5207af3-d314-48ed-b903-63b2e3978ff4") },
                    { new Guid("1cef40d7-a29a-492d-8e98-1f9b9f7c6755"), 15f, 1f, new Guid("d5207af3-d314-48ed-b903-63b2e3978ff4") },
                    { new Guid("1cef40d7-a29a-492d-8e98-1f9b9f7c6756"), 20f, 1.25f, new Guid("d5207af3-d314-48ed-b903-63b2e3978ff4") },
                    { new Guid("1cef40d7-a29a-492d-8e98-1f9b9f7c6757"), 30f, 1.4f, new Guid("d5207af3-d314-48ed-b903-63b2e3978ff4") },
                    { new Guid("1cef40d7-a29a-492d-8e98-1f9b9f7c6758"), 40f, 1.55f, new Guid("d5207af3-d314-48ed-b903-63b2e3978ff4") },
                    { new Guid("1cef40d7-a29a-492d-8e98-1f9b9f7c6759"), 50f, 1.65f, new Guid("d5207af3-d314-48ed-b903-63b2e3978ff4") },
                    { new Guid("1cef40d7-a29a-492d-8e98-1f9b9f7c6760"), 60f, 1.75f, new Guid("d5207af3-d314-48ed-b903-63b2e3978ff4") },
                    { new Guid("1cef40d7-a29a-492d-8e98-1f9b9f7c6775"), 15f, 1f, new Guid("10575571-a8b8-4a08-8bdc-076b5e6ecc59") },
                    { new Guid("1cef40d7-a29a-492d-8e98-1f9b9f7c6776"), 20f, 1.25f, new Guid("10575571-a8b8-4a08-8bdc-076b5e6ecc59") },
                    { new Guid("1cef40d7-a29a-492d-8e98-1f9b9f7c6777"), 40f, 1.5f, new Guid("10575571-a8b8-4a08-8bdc-076b5e6ecc59") },
                    { new Guid("1cef40d7-a29a-492d-8e98-1f9b9f7c6778"), 60f, 1.7f, new Guid("10575571-a8b8-4a08-8bdc-076b5e6ecc59") }
                });

            // Seven equipment types, all starting with IsDel false. Because TerminalEquipments and
            // ElementTerminalEquipment cascade from this table, hard-deleting one of these rows
            // later also removes every entry of that type.
            migrationBuilder.InsertData(
                table: "TypeTerminalEquipments",
                columns: new[] { "TypeTerminalEquipmentId", "Name" },
                values: new object[,]
                {
                    { new Guid("9a0c2925-eaa5-4e41-8b91-7a01a1ea37fb"), "Выключатель" },
                    { new Guid("e4bcae26-60aa-4124-abf8-262deda9150a"), "Заградитель" },
                    { new Guid("74d5f32c-b039-4eb0-b821-315c29eaa492"), "Трансформатор тока" },
                    { new Guid("dd7eef9b-9136-4ad1-8289-38bb0e067f23"), "Разъединитель" },
                    { new Guid("37bb5425-e516-4d8b-868a-d664eb98578d"), "Кабельный участок" },
                    { new Guid("966fa288-e188-4deb-a8ad-45f11571db3e"), "Ошиновка" },
                    { new Guid("2d6c097b-62d6-4b65-9e86-db17ad98f956"), "Шина" }
                });

            // Sixteen wire types, each with a Brand well under the 15-character cap and a required
            // Name.
            migrationBuilder.InsertData(
                table: "TypeWires",
                columns: new[] { "TypeWireId", "Brand", "Name" },
                values: new object[,]
                {
                    { new Guid("f217f2dc-9f27-4128-bf8a-d17f3a813bf9"), "А", "Алюминиевый" },
                    { new Guid("0f7d2598-88c5-4a6e-bb43-7b30a2cd91e5"), "АС", "Сталеалюминиевый" },
                    { new Guid("e9edee5d-3713-4f5c-8b88-a26bde2ca476"), "С", "Стальной" },
                    { new Guid("e6d2ea96-5bf5-41c8-83c4-637e85902f34"), "М", "Медный" },
                    { new Guid("77cb5a11-1372-444d-a321-26ac7e5f245a"), "СИП", "Самонесущий изолированный" },
                    { new Guid("0e3e1296-0aca-4c41-87fd-561055cd8b9c"), "ПСО", "Стальной однопроволочный" },
                    { new Guid("9a0be6a4-1530-4fff-8990-4a3d215c901c"), "ПС", "Стальной многопроволочный" },
                    { new Guid("a922d3ba-be3c-4e73-aa81-1ff2392d7485"), "АКП", "Алюминиевый с защитой от коррозии" },
                    { new Guid("1b847365-24de-4884-af77-f0027553b11b"), "АСКС", "Сталеалюминиевый, смазка стального сердечника" },
                    { new Guid("790b14b9-6fd4-4651-8357-27ed11bb2203"), "АСКП", "Сталеалюминиевый, смазка всего провода" },
                    { new Guid("0ffb0193-7f09-4c2c-b8de-482bec27782b"), "АСК", "Сталеалюминиевый, изолированный сердечник" },
                    { new Guid("ce62334d-e6b1-4aa6-8121-c4d2bddd55fb"), "АН", "Из алюминиевого сплава повышенной прочности" },
                    { new Guid("13c4bf23-2370-440e-a277-bcec7636b3d0"), "АНКП", "Из алюминиевого сплава повышенной прочности с защитой от коррозии" },
                    { new Guid("70fce1ef-c6f8-43cb-ae26-61146a1e6f25"), "АЖ", "Из алюминиевого сплава" },
                    { new Guid("c0f1f9ae-eff4-46c8-ae48-376a63f4418b"), "АЖКП", "Из алюминиевого сплава с защитой от коррозии" },
                    { new Guid("1fa1bcad-fdb8-4d8b-87e2-dd51a7236d38"), "AACSR", "Из алюминиевого сплава со стальным сердечником" }
                });

            // Four statuses with SortOrder 1 to 4. Claims cascade from statuses, so hard-deleting
            // one of these rows also deletes every claim in that status.
            migrationBuilder.InsertData(
                table: "ClaimStatuses",
                columns: new[] { "Id", "Name", "SortOrder" },
                values: new object[,]
                {
                    { new Guid("d0684465-1a96-449d-ba14-28e42a4bf190"), "Открыта", 1 },
                    { new Guid("6073ea5d-a46d-40f0-ad0d-dfb281e54a5d"), "В работе", 2 },
                    { new Guid("b5361bdd-9b80-4df3-b8c4-b63f6d437ba6"), "Выполнена", 3 },
                    { new Guid("6ebfa0e8-0346-42e5-bf33-c1a8cca8fcd8"), "Закрыта", 4 }
                });

            // Категории заявок: без категории заявку не открыть, а страницы категорий нет
            migrationBuilder.InsertData(
                table: "ClaimCategories",
                columns: new[] { "Id", "Name", "SortOrder" },
                values: new object[,]
                {
                    { new Guid("3f0e6c0a-6b1e-4c47-9b8a-1c2d3e4f5a01"), "Ошибка в расчёте", 1 },
                    { new Guid("3f0e6c0a-6b1e-4c47-9b8a-1c2d3e4f5a02"), "Ошибка в работе сайта", 2 },
                    { new Guid("3f0e6c0a-6b1e-4c47-9b8a-1c2d3e4f5a03"), "Предложение по доработке", 3 }
                });
        }

        /// <summary>
        /// Reverts Up by dropping every table it created, each only after every table whose foreign
        /// keys point at it. For example, Barriers goes before Reliefs, Reliefs before Spans, Spans
        /// before Lines and Wires, and Files goes last. Dropping a table also drops its indexes,
        /// constraints and seeded rows, so there are no separate DropIndex or DeleteData calls. All
        /// data added since Up is lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The first group consists of tables that nothing else references, so they can go in
            // any order among themselves.
            migrationBuilder.DropTable(
                name: "AllowableDistanceBarriers");

            migrationBuilder.DropTable(
                name: "AllowableDistanceGrounds");

            migrationBuilder.DropTable(
                name: "AspNetRoleClaims");

            migrationBuilder.DropTable(
                name: "AspNetUserClaims");

            migrationBuilder.DropTable(
                name: "AspNetUserLogins");

            migrationBuilder.DropTable(
                name: "AspNetUserTokens");

            migrationBuilder.DropTable(
                name: "Barriers");

            migrationBuilder.DropTable(
                name: "CalculateStepLogs");

            migrationBuilder.DropTable(
                name: "ClaimClaimAttachments");

            migrationBuilder.DropTable(
                name: "ClaimCommentaries");

            migrationBuilder.DropTable(
                name: "CorrectionFactorWinds");

            migrationBuilder.DropTable(
                name: "CurrentsLoad");

            migrationBuilder.DropTable(
                name: "DcLine");

            migrationBuilder.DropTable(
                name: "ElementTerminalEquipment");

            migrationBuilder.DropTable(
                name: "ImportIgnoreSettings");

            migrationBuilder.DropTable(
                name: "ImportLogs");

            migrationBuilder.DropTable(
                name: "Logs");

            migrationBuilder.DropTable(
                name: "PointBuildingSpan");

            migrationBuilder.DropTable(
                name: "Settings");

            // The schema must match the one given in Up. Without it, the drop would look in the
            // default schema and not find the table.
            migrationBuilder.DropTable(
                name: "AspNetUserRoles",
                schema: "dbo");

            // Reliefs can go now, since Barriers, the only table pointing at it, is already gone.
            migrationBuilder.DropTable(
                name: "Reliefs");

            // Both tables referencing TypeBarriers, AllowableDistanceBarriers and Barriers, were
            // dropped above.
            migrationBuilder.DropTable(
                name: "TypeBarriers");

            migrationBuilder.DropTable(
                name: "CalculateLogs");

            migrationBuilder.DropTable(
                name: "ClaimAttachments");

            // Claims goes after ClaimClaimAttachments and ClaimCommentaries, the two tables that
            // reference it.
            migrationBuilder.DropTable(
                name: "Claims");

            migrationBuilder.DropTable(
                name: "TerminalEquipments");

            migrationBuilder.DropTable(
                name: "HistoryImports");

            // MeteringConditions is dropped after PointBuildingSpan, its only dependent.
            migrationBuilder.DropTable(
                name: "MeteringConditions");

            // AspNetRoles is dropped only after AspNetRoleClaims and dbo.AspNetUserRoles are gone.
            migrationBuilder.DropTable(
                name: "AspNetRoles");

            migrationBuilder.DropTable(
                name: "ClaimCategories");

            migrationBuilder.DropTable(
                name: "ClaimStatuses");

            // AspNetUsers is dropped after every table referencing it: user claims, logins,
            // tokens, role links, claims and claim commentaries.
            migrationBuilder.DropTable(
                name: "AspNetUsers");

            migrationBuilder.DropTable(
                name: "TypeTerminalEquipments");

            // Spans is dropped after Barriers, Reliefs and MeteringConditions, so none of its
            // foreign-key children remain.
            migrationBuilder.DropTable(
                name: "Spans");

            migrationBuilder.DropTable(
                name: "TypeAirPolutions");

            // Dcs is dropped after AspNetUsers, Claims and DcLine. Its self-reference disappears
            // with the table itself.
            migrationBuilder.DropTable(
                name: "Dcs");

            // Lines is dropped after DcLine, ElementTerminalEquipment and Spans, each of which
            // referenced it.
            migrationBuilder.DropTable(
                name: "Lines");

            // TypeTerrainForWind is dropped after CorrectionFactorWinds and Spans.
            migrationBuilder.DropTable(
                name: "TypeTerrainForWind");

            migrationBuilder.DropTable(
                name: "TypeTerrains");

            migrationBuilder.DropTable(
                name: "Wires");

            // VoltageClasses is dropped after Lines, TerminalEquipments and both
            // allowable-distance tables.
            migrationBuilder.DropTable(
                name: "VoltageClasses");

            // NormativeDocuments is dropped after TypeTerrainForWind, its only dependent.
            migrationBuilder.DropTable(
                name: "NormativeDocuments");

            // TypeWires is dropped after Wires, its only dependent.
            migrationBuilder.DropTable(
                name: "TypeWires");

            // Files is dropped last, because NormativeDocuments referenced it and has already been
            // dropped.
            migrationBuilder.DropTable(
                name: "Files");
        }
    }
}
