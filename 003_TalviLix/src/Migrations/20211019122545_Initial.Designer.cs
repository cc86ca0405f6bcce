using System;
using DbCustomLogger;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using SYVIRO;

namespace SYVIRO.Models.Migrations
{
    public partial class Initial
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.SerialColumn)
                .HasAnnotation("ProductVersion", "2.0.3-rtm-10026");

            modelBuilder.Entity("DbCustomLogger.Models.CustomLog", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("ControllerName");

                    b.Property<DateTime>("DateLog");

                    b.Property<int>("EventLogType");

                    b.Property<string>("ExceptionStackTrace");

                    b.Property<string>("LevelLog")
                        .HasMaxLength(50);

                    b.Property<string>("MessageLog")
                        .HasMaxLength(4000);

                    b.HasKey("ID");

                    b.ToTable("Logs");
                });

            modelBuilder.Entity("DbCustomLogger.Models.HistoryImport", b =>
                {
                    b.Property<Guid>("UpdateToken")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("ImportDate");

                    b.Property<int>("Result");

                    b.Property<int>("Type");

                    b.Property<string>("UserName")
                        .IsRequired()
                        .HasMaxLength(1000);

                    b.HasKey("UpdateToken");

                    b.ToTable("HistoryImports");
                });

            modelBuilder.Entity("DbCustomLogger.Models.ImportLog", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("ImportLogId");

                    b.Property<Guid>("HistoryImportID");

                    b.Property<string>("Message")
                        .HasMaxLength(1000);

                    b.Property<int>("Result");

                    b.Property<int>("Type");

                    b.HasKey("Id");

                    b.HasIndex("HistoryImportID");

                    b.ToTable("ImportLogs");
                });

            modelBuilder.Entity("Microsoft.AspNetCore.Identity.IdentityRoleClaim<System.Guid>", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("ClaimType");

                    b.Property<string>("ClaimValue");

                    b.Property<Guid>("RoleId");

                    b.HasKey("Id");

                    b.HasIndex("RoleId");

                    b.ToTable("AspNetRoleClaims");
                });

            modelBuilder.Entity("Microsoft.AspNetCore.Identity.IdentityUserClaim<System.Guid>", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("ClaimType");

                    b.Property<string>("ClaimValue");

                    b.Property<Guid>("UserId");

                    b.HasKey("Id");

                    b.HasIndex("UserId");

                    b.ToTable("AspNetUserClaims");
                });

            modelBuilder.Entity("Microsoft.AspNetCore.Identity.IdentityUserLogin<System.Guid>", b =>
                {
                    b.Property<string>("ProviderKey");

                    b.Property<string>("LoginProvider");

                    b.Property<string>("ProviderDisplayName");

                    b.Property<Guid>("UserId");

                    b.HasKey("ProviderKey", "LoginProvider");

                    b.HasAlternateKey("LoginProvider", "ProviderKey");

                    b.HasIndex("UserId");

                    b.ToTable("AspNetUserLogins");
                });

            modelBuilder.Entity("Microsoft.AspNetCore.Identity.IdentityUserRole<System.Guid>", b =>
                {
                    b.Property<Guid>("RoleId");

                    b.Property<Guid>("UserId");

                    b.HasKey("RoleId", "UserId");

                    b.HasAlternateKey("UserId", "RoleId");

                    b.ToTable("AspNetUserRoles","dbo");
                });

            modelBuilder.Entity("Microsoft.AspNetCore.Identity.IdentityUserToken<System.Guid>", b =>
                {
                    b.Property<Guid>("UserId");

                    b.Property<string>("LoginProvider");

                    b.Property<string>("Name");

                    b.Property<string>("Value");

                    b.HasKey("UserId", "LoginProvider", "Name");

                    b.ToTable("AspNetUserTokens");
                });

            modelBuilder.Entity("MVL.Models.AllowableDistanceBarrier", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnName("AllowableDistanceBarrierId");

                    b.Property<int>("CurrentNorming");

                    b.Property<double?>("Height");

                    b.Property<double?>("SpanLength");

                    b.Property<double?>("SupportLength");

                    b.Property<int>("TemperatureNorming");

                    b.Property<Guid>("TypeBarrierId");

                    b.Property<Guid>("VoltageClassId");

                    b.HasKey("Id")
                        .HasName("PK_AllowableDistanceBarrier");

                    b.HasIndex("TypeBarrierId");

                    b.HasIndex("VoltageClassId");

                    b.ToTable("AllowableDistanceBarriers");
                });

            modelBuilder.Entity("MVL.Models.AllowableDistanceGround", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnName("AllowableDistanceGroundId");

                    b.Property<int>("CurrentNorming");

                    b.Property<double?>("Height");

                    b.Property<double?>("SpanLength");

                    b.Property<double?>("SupportLength");

                    b.Property<int>("TemperatureNorming");

                    b.Property<Guid>("TypeTerrainId");

                    b.Property<Guid>("VoltageClassId");

                    b.HasKey("Id")
                        .HasName("PK_AllowableDistanceGround");

                    b.HasIndex("TypeTerrainId");

                    b.HasIndex("VoltageClassId");

                    b.ToTable("AllowableDistanceGrounds");
                });

            modelBuilder.Entity("MVL.Models.ApplicationFile", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnName("ApplicationFileId");

                    b.Property<byte[]>("Content");

                    b.Property<string>("Name")
                        .HasMaxLength(256);

                    b.Property<string>("Type")
                        .HasMaxLength(64);

                    b.HasKey("Id");

                    b.ToTable("Files");
                });

            modelBuilder.Entity("MVL.Models.ApplicationRole", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("RoleId");

                    b.Property<string>("ConcurrencyStamp")
                        .IsConcurrencyToken();

                    b.Property<string>("DisplayName")
                        .HasMaxLength(256);

                    b.Property<string>("Name")
                        .HasMaxLength(256);

                    b.Property<string>("NormalizedName")
                        .HasMaxLength(256);

                    b.HasKey("Id");

                    b.HasIndex("NormalizedName")
                        .IsUnique()
                        .HasName("RoleNameIndex");

                    b.ToTable("AspNetRoles");
                });

            modelBuilder.Entity("MVL.Models.ApplicationUser", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("UserId");

                    b.Property<int>("AccessFailedCount");

                    b.Property<string>("ConcurrencyStamp")
                        .IsConcurrencyToken();

                    b.Property<DateTime>("DateCreate");

                    b.Property<Guid>("DcId");

                    b.Property<string>("Email")
                        .HasMaxLength(256);

                    b.Property<bool>("EmailConfirmed");

                    b.Property<string>("LastName");

                    b.Property<bool>("LockoutEnabled");

                    b.Property<DateTimeOffset?>("LockoutEnd");

                    b.Property<string>("MiddleName");

                    b.Property<string>("Name");

                    b.Property<string>("NormalizedEmail")
                        .HasMaxLength(256);

                    b.Property<string>("NormalizedUserName")
                        .HasMaxLength(256);

                    b.Property<string>("PasswordHash");

                    b.Property<string>("PhoneNumber");

                    b.Property<bool>("PhoneNumberConfirmed");

                    b.Property<string>("SecurityStamp");

                    b.Property<bool>("TwoFactorEnabled");

                    b.Property<string>("UserName")
                        .HasMaxLength(256);

                    b.HasKey("Id");

                    b.HasIndex("DcId");

                    b.HasIndex("NormalizedEmail")
                        .HasName("EmailIndex");

                    b.HasIndex("NormalizedUserName")
                        .IsUnique()
                        .HasName("UserNameIndex");

                    b.ToTable("AspNetUsers");
                });

            modelBuilder.Entity("MVL.Models.Barrier", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnName("BarrierId");

                    b.Property<float>("Altitude");

                    b.Property<float>("DistanceBarrier");

                    b.Property<float>("HeightBarrier");

                    b.Property<Guid?>("ReliefId");

                    b.Property<Guid>("SpanId");

                    b.Property<float>("TotalHeight");

                    b.Property<Guid>("TypeBarrierId");

                    b.Property<float>("WireToBarrierHeight");

                    b.HasKey("Id");

                    b.HasIndex("ReliefId");

                    b.HasIndex("SpanId");

                    b.HasIndex("TypeBarrierId");

                    b.ToTable("Barriers");
                });

            modelBuilder.Entity("MVL.Models.Claim", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("ClaimCategoryId");

                    b.Property<Guid>("ClaimStatusId");

                    b.Property<string>("Content");

                    b.Property<DateTime>("DateChange");

                    b.Property<DateTime?>("DateClose");

                    b.Property<DateTime>("DateOpen");

                    b.Property<Guid>("DcId");

                    b.Property<int>("Num")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Title");

                    b.Property<Guid>("UserId");

                    b.HasKey("Id");

                    b.HasIndex("ClaimCategoryId");

                    b.HasIndex("ClaimStatusId");

                    b.HasIndex("DcId");

                    b.HasIndex("UserId");

                    b.ToTable("Claims");
                });

            modelBuilder.Entity("MVL.Models.ClaimAttachment", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<byte[]>("Content");

                    b.Property<string>("Name");

                    b.Property<string>("Type");

                    b.HasKey("Id");

                    b.ToTable("ClaimAttachments");
                });

            modelBuilder.Entity("MVL.Models.ClaimCategory", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name");

                    b.Property<int>("SortOrder");

                    b.HasKey("Id");

                    b.ToTable("ClaimCategories");
                });

            modelBuilder.Entity("MVL.Models.ClaimClaimAttachment", b =>
                {
                    b.Property<Guid>("ClaimId");

                    b.Property<Guid>("ClaimAttachmentId");

                    b.HasKey("ClaimId", "ClaimAttachmentId");

                    b.HasIndex("ClaimAttachmentId");

                    b.ToTable("ClaimClaimAttachments");
                });

            modelBuilder.Entity("MVL.Models.ClaimCommentary", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("ClaimId");

                    b.Property<string>("Content");

                    b.Property<DateTime>("Date");

                    b.Property<Guid>("UserId");

                    b.HasKey("Id");

                    b.HasIndex("ClaimId");

                    b.HasIndex("UserId");

                    b.ToTable("ClaimCommentaries");
                });

            modelBuilder.Entity("MVL.Models.ClaimStatus", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name");

                    b.Property<int>("SortOrder");

                    b.HasKey("Id");

                    b.ToTable("ClaimStatuses");
                });

            modelBuilder.Entity("MVL.Models.CorrectionFactorWind", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnName("CorrectionFactorWindId");

                    b.Property<float>("Factor");

                    b.Property<float>("Height");

                    b.Property<Guid>("TypeTerrainForWindId");

                    b.HasKey("Id");

                    b.HasIndex("TypeTerrainForWindId");

                    b.ToTable("CorrectionFactorWinds");
                });

            modelBuilder.Entity("MVL.Models.CurrentLoad", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnName("CurrentLoadId");

                    b.Property<float>("Current");

                    b.Property<int>("Temperature");

                    b.Property<Guid>("TerminalEquipmentId");

                    b.Property<int>("Time");

                    b.Property<int>("Type");

                    b.HasKey("Id");

                    b.HasIndex("TerminalEquipmentId");

                    b.ToTable("CurrentsLoad");
                });

            modelBuilder.Entity("MVL.Models.Dc", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("DcId");

                    b.Property<string>("Name")
                        .HasMaxLength(150);

                    b.Property<Guid?>("ParentID");

                    b.HasKey("Id");

                    b.HasIndex("ParentID");

                    b.ToTable("Dcs");
                });

            modelBuilder.Entity("MVL.Models.DcLine", b =>
                {
                    b.Property<Guid>("DcID");

                    b.Property<Guid>("LineId");

                    b.Property<int>("SortNumber");

                    b.HasKey("DcID", "LineId");

                    b.HasIndex("LineId");

                    b.HasIndex("DcID", "SortNumber")
                        .IsUnique();

                    b.ToTable("DcLine");
                });

            modelBuilder.Entity("MVL.Models.ElementTerminalEquipment", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnName("ElementTerminalEquipmentId");

                    b.Property<string>("CodeWorkplace")
                        .HasMaxLength(255);

                    b.Property<int>("Count")
                        .HasDefaultValue(1)
                        .ValueGeneratedOnAdd();

                    b.Property<int>("Group");

                    b.Property<bool>("IsWork")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("'TRUE'");

                    b.Property<Guid>("LineId");

                    b.Property<string>("Name")
                        .HasMaxLength(255);

                    b.Property<int>("Position");

                    b.Property<Guid?>("TerminalEquipmentId");

                    b.Property<Guid>("TypeTerminalEquipmentId");

                    b.Property<Guid?>("WireId");

                    b.HasKey("Id");

                    b.HasIndex("LineId");

                    b.HasIndex("TerminalEquipmentId");

                    b.HasIndex("TypeTerminalEquipmentId");

                    b.HasIndex("WireId");

                    b.ToTable("ElementTerminalEquipment");
                });

            modelBuilder.Entity("MVL.Models.ImportIgnoreSetting", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("ImportIgnoreSettingId");

                    b.Property<Guid?>("ParentID");

                    b.Property<int>("TypeIgnore");

                    b.Property<string>("Value")
                        .HasMaxLength(1024);

                    b.HasKey("Id");

                    b.ToTable("ImportIgnoreSettings");
                });

            modelBuilder.Entity("MVL.Models.Line", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnName("LineId");

                    b.Property<string>("Name")
                        .HasMaxLength(1024);

                    b.Property<string>("NameFrom")
                        .HasMaxLength(255);

                    b.Property<string>("NameTo")
                        .HasMaxLength(255);

                    b.Property<int>("SortNumber")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("1");

                    b.Property<int>("StateLineID");

                    b.Property<int>("TypeEquipmentConnection")
                        .HasDefaultValue(1)
                        .ValueGeneratedOnAdd();

                    b.Property<string>("UniqueLineID")
                        .HasMaxLength(10);

                    b.Property<Guid>("VoltageClassId");

                    b.HasKey("Id");

                    b.HasIndex("VoltageClassId");

                    b.ToTable("Lines");
                });

            modelBuilder.Entity("MVL.Models.MeteringCondition", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnName("MeteringConditionId");

                    b.Property<float>("AirTemperature");

                    b.Property<float>("Curent");

                    b.Property<DateTime>("DateMetering")
                        .HasColumnType("datetime");

                    b.Property<float?>("LocalOverheating");

                    b.Property<Guid>("SpanId");

                    b.Property<float>("TensionWire")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("'0'");

                    b.Property<Guid>("TypeAirPolutionId")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("'E2A2DBC7-30BA-41EF-8C14-6AB369BF6869'");

                    b.Property<bool>("Using")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("'TRUE'");

                    b.Property<float>("WindDirection");

                    b.Property<float>("WindSpeed");

                    b.Property<float>("WireTemperature");

                    b.HasKey("Id");

                    b.HasIndex("SpanId");

                    b.HasIndex("TypeAirPolutionId");

                    b.ToTable("MeteringConditions");
                });

            modelBuilder.Entity("MVL.Models.Models.LoggerCalculate.CalcApiLog", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("CalcApiLogId");

                    b.Property<DateTime>("CalculationTime");

                    b.Property<string>("Dc")
                        .IsRequired()
                        .HasMaxLength(1024);

                    b.Property<string>("Message");

                    b.Property<string>("Method")
                        .HasMaxLength(256);

                    b.Property<string>("Parametrs");

                    b.Property<int>("Result");

                    b.Property<string>("UserName")
                        .IsRequired()
                        .HasMaxLength(1024);

                    b.HasKey("Id");

                    b.ToTable("CalculateLogs");
                });

            modelBuilder.Entity("MVL.Models.Models.LoggerCalculate.CalcStepLog", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("CalcStepLogId");

                    b.Property<Guid>("CalculationId");

                    b.Property<DateTime>("CalculationTime");

                    b.Property<string>("ClassName")
                        .HasMaxLength(256);

                    b.Property<string>("Message");

                    b.Property<string>("Method")
                        .HasMaxLength(256);

                    b.Property<string>("Parametrs");

                    b.Property<int>("Type");

                    b.HasKey("Id");

                    b.HasIndex("CalculationId");

                    b.ToTable("CalculateStepLogs");
                });

            modelBuilder.Entity("MVL.Models.NormativeDocument", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnName("NormativeDocumentId");

                    b.Property<Guid?>("DocumentID");

                    b.Property<string>("FullName")
                        .HasMaxLength(512);

                    b.Property<bool>("IsDel")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("0");

                    b.Property<string>("Name")
                        .HasMaxLength(256);

                    b.HasKey("Id");

                    b.HasIndex("DocumentID");

                    b.ToTable("NormativeDocuments");
                });

            modelBuilder.Entity("MVL.Models.PointBuildingSpan", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnName("PointBuildingSpanId");

                    b.Property<float>("Altitude");

                    b.Property<float>("Distance");

                    b.Property<float>("Height");

                    b.Property<Guid>("MeteringConditionsId");

                    b.HasKey("Id");

                    b.HasIndex("MeteringConditionsId");

                    b.ToTable("PointBuildingSpan");
                });

            modelBuilder.Entity("MVL.Models.Relief", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnName("ReliefId");

                    b.Property<float>("Distance");

                    b.Property<float>("Height");

                    b.Property<Guid>("SpanId");

                    b.HasKey("Id");

                    b.HasIndex("SpanId");

                    b.ToTable("Reliefs");
                });

            modelBuilder.Entity("MVL.Models.Setting", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("SettingId");

                    b.Property<string>("Description")
                        .HasMaxLength(1024);

                    b.Property<string>("Name")
                        .HasMaxLength(1024);

                    b.Property<string>("Value")
                        .HasMaxLength(1024);

                    b.HasKey("Id");

                    b.ToTable("Settings");
                });

            modelBuilder.Entity("MVL.Models.Span", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnName("SpanId");

                    b.Property<float>("Altitude1");

                    b.Property<float>("Altitude2");

                    b.Property<int>("CountWire");

                    b.Property<float>("GeographicLatitude");

                    b.Property<float>("HeightSupport1");

                    b.Property<float>("HeightSupport2");

                    b.Property<int>("IndexAreaDownWind");

                    b.Property<int>("IndexAreaIce");

                    b.Property<float>("LengthSpan");

                    b.Property<Guid>("LineId");

                    b.Property<string>("NumberSupport1")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<string>("NumberSupport2")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<float>("OrientationSpan");

                    b.Property<string>("Phase")
                        .HasMaxLength(10);

                    b.Property<int>("SortNumber")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("1");

                    b.Property<float?>("TemperatureNormingValue");

                    b.Property<Guid>("TypeTerrainForWindId")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("TypeTerrainForWindID")
                        .HasDefaultValueSql("'d5207af3-d314-48ed-b903-63b2e3978ff4'");

                    b.Property<Guid>("TypeTerrainId");

                    b.Property<Guid>("WireId");

                    b.HasKey("Id");

                    b.HasIndex("LineId");

                    b.HasIndex("TypeTerrainForWindId");

                    b.HasIndex("TypeTerrainId");

                    b.HasIndex("WireId");

                    b.ToTable("Spans");
                });

            modelBuilder.Entity("MVL.Models.TerminalEquipment", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnName("TerminalEquipmentId");

                    b.Property<int>("A");

                    b.Property<string>("Description")
                        .HasMaxLength(250);

                    b.Property<string>("Name")
                        .HasMaxLength(150)
                        .HasColumnName("Name");

                    b.Property<Guid>("TypeTerminalEquipmentId");

                    b.Property<Guid>("VoltageClassId");

                    b.HasKey("Id");

                    b.HasIndex("TypeTerminalEquipmentId");

                    b.HasIndex("VoltageClassId");

                    b.ToTable("TerminalEquipments");
                });

            modelBuilder.Entity("MVL.Models.TypeAirPolution", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnName("TypeAirPolutionId");

                    b.Property<bool>("IsDel")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("0");

                    b.Property<string>("Name")
                        .HasMaxLength(150);

                    b.Property<int?>("SortNumber");

                    b.HasKey("Id");

                    b.ToTable("TypeAirPolutions");
                });

            modelBuilder.Entity("MVL.Models.TypeBarrier", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnName("TypeBarrierId");

                    b.Property<bool>("IsDel")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("0");

                    b.Property<string>("Name")
                        .HasMaxLength(150);

                    b.Property<int?>("SortNumber");

                    b.HasKey("Id");

                    b.ToTable("TypeBarriers");
                });

            modelBuilder.Entity("MVL.Models.TypeTerminalEquipment", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnName("TypeTerminalEquipmentId");

                    b.Property<bool>("IsDel")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("0");

                    b.Property<string>("Name")
                        .HasMaxLength(150)
                        .HasColumnName("Name");

                    b.HasKey("Id");

                    b.ToTable("TypeTerminalEquipments");
                });

            modelBuilder.Entity("MVL.Models.TypeTerrain", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnName("TypeTerrainId");

                    b.Property<bool>("IsDel")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("0");

                    b.Property<string>("Name")
                        .HasMaxLength(150);

                    b.Property<int?>("SortNumber");

                    b.HasKey("Id");

                    b.ToTable("TypeTerrains");
                });

            modelBuilder.Entity("MVL.Models.TypeTerrainForWind", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnName("TypeTerrainForWindId");

                    b.Property<Guid>("AllowableDirectoryId");

                    b.Property<Guid?>("AllowableDistanceDirectoryId");

                    b.Property<bool>("IsDel")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("0");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(256);

                    b.Property<int?>("SortNumber")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("1");

                    b.HasKey("Id");

                    b.HasIndex("AllowableDistanceDirectoryId");

                    b.ToTable("TypeTerrainForWind");
                });

            modelBuilder.Entity("MVL.Models.TypeWire", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnName("TypeWireId");

                    b.Property<string>("Brand")
                        .HasMaxLength(15);

                    b.Property<bool>("IsDel")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("0");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(150);

                    b.HasKey("Id");

                    b.ToTable("TypeWires");
                });

            modelBuilder.Entity("MVL.Models.VoltageClass", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnName("VoltageClassId");

                    b.Property<bool>("IsDel")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("0");

                    b.Property<float>("Name")
                        .HasMaxLength(50);

                    b.HasKey("Id");

                    b.ToTable("VoltageClasses");
                });

            modelBuilder.Entity("MVL.Models.Wire", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnName("WireId");

                    b.Property<float>("BrakingForce");

                    b.Property<string>("CoeffBr");

                    b.Property<float>("Diameter");

                    b.Property<float>("EmergencyHeatingTemperature")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValue(90f);

                    b.Property<int?>("ExternalWiringCount");

                    b.Property<float?>("ExternalWiringDiameter");

                    b.Property<float?>("Ksurface");

                    b.Property<string>("Name")
                        .HasMaxLength(512);

                    b.Property<int?>("NumberOfCoils");

                    b.Property<float>("PermissibleHeatingTemperature")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValue(70f);

                    b.Property<float>("Resistivity20");

                    b.Property<float>("SpecificMassAluminium");

                    b.Property<float>("SpecificMassSteel");

                    b.Property<float>("SquareAluminium");

                    b.Property<float>("SquareAluminiumRated");

                    b.Property<float>("SquareSteel");

                    b.Property<float>("SquareSteelRated");

                    b.Property<int>("SurfaceType");

                    b.Property<Guid?>("TypeWireId");

                    b.HasKey("Id");

                    b.HasIndex("TypeWireId");

                    b.ToTable("Wires");
                });

            modelBuilder.Entity("DbCustomLogger.Models.ImportLog", b =>
                {
                    b.HasOne("DbCustomLogger.Models.HistoryImport", "Import")
                        .WithMany("Logs")
                        .HasForeignKey("HistoryImportID")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Microsoft.AspNetCore.Identity.IdentityRoleClaim<System.Guid>", b =>
                {
                    b.HasOne("MVL.Models.ApplicationRole")
                        .WithMany()
                        .HasForeignKey("RoleId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Microsoft.AspNetCore.Identity.IdentityUserClaim<System.Guid>", b =>
                {
                    b.HasOne("MVL.Models.ApplicationUser")
                        .WithMany()
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Microsoft.AspNetCore.Identity.IdentityUserLogin<System.Guid>", b =>
                {
                    b.HasOne("MVL.Models.ApplicationUser")
                        .WithMany()
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Microsoft.AspNetCore.Identity.IdentityUserRole<System.Guid>", b =>
                {
                    b.HasOne("MVL.Models.ApplicationRole")
                        .WithMany("Users")
                        .HasForeignKey("RoleId")
                        .HasConstraintName("FK_AspNetUserRoles_AspNetRoles_RoleId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("MVL.Models.ApplicationUser")
                        .WithMany("Roles")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_AspNetUserRoles_AspNetUsers_UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Microsoft.AspNetCore.Identity.IdentityUserToken<System.Guid>", b =>
                {
                    b.HasOne("MVL.Models.ApplicationUser")
                        .WithMany()
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("MVL.Models.AllowableDistanceBarrier", b =>
                {
                    b.HasOne("MVL.Models.TypeBarrier", "TypeBarrier")
                        .WithMany("AllowableDistanceBarriers")
                        .HasForeignKey("TypeBarrierId")
                        .HasConstraintName("FK_AllowableDistanceBarrier_TypeBarrier")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("MVL.Models.VoltageClass", "VoltageClass")
                        .WithMany("AllowableDistanceBarriers")
                        .HasForeignKey("VoltageClassId")
                        .HasConstraintName("FK_AllowableDistanceBarrier_VoltageClass")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("MVL.Models.AllowableDistanceGround", b =>
                {
                    b.HasOne("MVL.Models.TypeTerrain", "TypeTerrain")
                        .WithMany("AllowableDistanceGrounds")
                        .HasForeignKey("TypeTerrainId")
                        .HasConstraintName("FK_AllowableDistanceGround_TypeTerrain")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("MVL.Models.VoltageClass", "VoltageClass")
                        .WithMany("AllowableDistanceGrounds")
                        .HasForeignKey("VoltageClassId")
                        .HasConstraintName("FK_AllowableDistanceGround_VoltageClass")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("MVL.Models.ApplicationUser", b =>
                {
                    b.HasOne("MVL.Models.Dc", "Dc")
                        .WithMany("Users")
                        .HasForeignKey("DcId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("MVL.Models.Barrier", b =>
                {
                    b.HasOne("MVL.Models.Relief", "Relief")
                        .WithMany("Barriers")
                        .HasForeignKey("ReliefId")
                        .HasConstraintName("FK_Barrier_Relief");

                    b.HasOne("MVL.Models.Span", "Span")
                        .WithMany("Barriers")
                        .HasForeignKey("SpanId")
                        .HasConstraintName("FK_Barrier_Span")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("MVL.Models.TypeBarrier", "TypeBarrier")
                        .WithMany("Barriers")
                        .HasForeignKey("TypeBarrierId")
                        .HasConstraintName("FK_Barrier_TypeBarrier")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("MVL.Models.Claim", b =>
                {
                    b.HasOne("MVL.Models.ClaimCategory", "ClaimCategory")
                        .WithMany("Claims")
                        .HasForeignKey("ClaimCategoryId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("MVL.Models.ClaimStatus", "ClaimStatus")
                        .WithMany()
                        .HasForeignKey("ClaimStatusId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("MVL.Models.Dc", "Dc")
                        .WithMany()
                        .HasForeignKey("DcId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("MVL.Models.ApplicationUser", "User")
                        .WithMany()
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("MVL.Models.ClaimClaimAttachment", b =>
                {
                    b.HasOne("MVL.Models.ClaimAttachment", "ClaimAttachment")
                        .WithMany("Claims")
                        .HasForeignKey("ClaimAttachmentId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("MVL.Models.Claim", "Claim")
                        .WithMany("Attachments")
                        .HasForeignKey("ClaimId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("MVL.Models.ClaimCommentary", b =>
                {
                    b.HasOne("MVL.Models.Claim", "Claim")
                        .WithMany("Commentaries")
                        .HasForeignKey("ClaimId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("MVL.Models.ApplicationUser", "User")
                        .WithMany()
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("MVL.Models.CorrectionFactorWind", b =>
                {
                    b.HasOne("MVL.Models.TypeTerrainForWind", "TypeTerrainForWind")
                        .WithMany("CorrectionFactorWinds")
                        .HasForeignKey("TypeTerrainForWindId")
                        .HasConstraintName("FK_CorrectionFactorWind_TypeTerrainForWind")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("MVL.Models.CurrentLoad", b =>
                {
                    b.HasOne("MVL.Models.TerminalEquipment", "TerminalEquipment")
                        .WithMany("CurrentLoads")
                        .HasForeignKey("TerminalEquipmentId")
                        .HasConstraintName("FK_CurrentLoadMaximum_TerminalEquipment")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("MVL.Models.Dc", b =>
                {
                    b.HasOne("MVL.Models.Dc", "Parent")
                        .WithMany("ChildDcs")
                        .HasForeignKey("ParentID");
                });

            modelBuilder.Entity("MVL.Models.DcLine", b =>
                {
                    b.HasOne("MVL.Models.Dc", "Dc")
                        .WithMany("Lines")
                        .HasForeignKey("DcID")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("MVL.Models.Line", "Line")
                        .WithMany("Dcs")
                        .HasForeignKey("LineId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("MVL.Models.ElementTerminalEquipment", b =>
                {
                    b.HasOne("MVL.Models.Line", "Line")
                        .WithMany("ElementTerminalEquipments")
                        .HasForeignKey("LineId")
                        .HasConstraintName("FK_ElementTerminalEquipment_Line")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("MVL.Models.TerminalEquipment", "TerminalEquipment")
                        .WithMany("ElementTerminalEquipments")
                        .HasForeignKey("TerminalEquipmentId")
                        .HasConstraintName("FK_ElementTerminalEquipment_TerminalEquipment");

                    b.HasOne("MVL.Models.TypeTerminalEquipment", "TypeTerminalEquipment")
                        .WithMany("ElementTerminalEquipments")
                        .HasForeignKey("TypeTerminalEquipmentId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("MVL.Models.Wire", "Wire")
                        .WithMany("ElementTerminals")
                        .HasForeignKey("WireId");
                });

            modelBuilder.Entity("MVL.Models.Line", b =>
                {
                    b.HasOne("MVL.Models.VoltageClass", "VoltageClass")
                        .WithMany("Lines")
                        .HasForeignKey("VoltageClassId")
                        .HasConstraintName("FK_Line_VoltageClass")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("MVL.Models.MeteringCondition", b =>
                {
                    b.HasOne("MVL.Models.Span", "Span")
                        .WithMany("MeteringConditions")
                        .HasForeignKey("SpanId")
                        .HasConstraintName("FK_MeteringConditions_Span")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("MVL.Models.TypeAirPolution", "TypeAirPolution")
                        .WithMany("MeteringConditions")
                        .HasForeignKey("TypeAirPolutionId")
                        .HasConstraintName("FK_MeteringConditions_TypeAirPolution")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("MVL.Models.Models.LoggerCalculate.CalcStepLog", b =>
                {
                    b.HasOne("MVL.Models.Models.LoggerCalculate.CalcApiLog", "Calculation")
                        .WithMany("Steps")
                        .HasForeignKey("CalculationId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("MVL.Models.NormativeDocument", b =>
                {
                    b.HasOne("MVL.Models.ApplicationFile", "Document")
                        .WithMany()
                        .HasForeignKey("DocumentID");
                });

            modelBuilder.Entity("MVL.Models.PointBuildingSpan", b =>
                {
                    b.HasOne("MVL.Models.MeteringCondition", "MeteringCondition")
                        .WithMany("PointBuildingSpans")
                        .HasForeignKey("MeteringConditionsId")
                        .HasConstraintName("FK_PointBuildingSpan_MeteringConditions")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("MVL.Models.Relief", b =>
                {
                    b.HasOne("MVL.Models.Span", "Span")
                        .WithMany("Reliefs")
                        .HasForeignKey("SpanId")
                        .HasConstraintName("FK_Relief_Span")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("MVL.Models.Span", b =>
                {
                    b.HasOne("MVL.Models.Line", "Line")
                        .WithMany("Spans")
                        .HasForeignKey("LineId")
                        .HasConstraintName("FK_Span_Line")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("MVL.Models.TypeTerrainForWind", "TypeTerrainForWind")
                        .WithMany("Spans")
                        .HasForeignKey("TypeTerrainForWindId")
                        .HasConstraintName("FK_Span_TypeTerrainForWind")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("MVL.Models.TypeTerrain", "TypeTerrain")
                        .WithMany("Spans")
                        .HasForeignKey("TypeTerrainId")
                        .HasConstraintName("FK_Span_TypeTerrain")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("MVL.Models.Wire", "Wire")
                        .WithMany("Spans")
                        .HasForeignKey("WireId")
                        .HasConstraintName("FK_Span_Wire")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("MVL.Models.TerminalEquipment", b =>
                {
                    b.HasOne("MVL.Models.TypeTerminalEquipment", "TypeTerminalEquipment")
                        .WithMany("TerminalEquipments")
                        .HasForeignKey("TypeTerminalEquipmentId")
                        .HasConstraintName("FK_TerminalEquipment_TypeTerminalEquipment")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("MVL.Models.VoltageClass", "VoltageClass")
                        .WithMany("TerminalEquipments")
                        .HasForeignKey("VoltageClassId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("MVL.Models.TypeTerrainForWind", b =>
                {
                    b.HasOne("MVL.Models.NormativeDocument", "AllowableDistanceDirectory")
                        .WithMany()
                        .HasForeignKey("AllowableDistanceDirectoryId");
                });

            modelBuilder.Entity("MVL.Models.Wire", b =>
                {
                    b.HasOne("MVL.Models.TypeWire", "TypeWire")
                        .WithMany("Wires")
                        .HasForeignKey("TypeWireId")
                        .HasConstraintName("FK_Wire_TypeWire");
                });
        }
    }
}
