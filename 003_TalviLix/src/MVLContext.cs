/*
 * Entity Framework Core context for PostgreSQL through Npgsql, built on ASP.NET Core Identity with
 * Guid keys. Contexts made with new MVLContext() take the static ConnectionString in
 * OnConfiguring; those created with options keep their own. OnModelCreating first lets Identity
 * configure its tables, then sets column names, lengths, database defaults, keys and foreign keys
 * with their delete rules for the user, log, reference and data entities. The DbSet properties are
 * the query roots the rest of the application reads and writes, such as Spans, Settings and
 * HistoryImports.
 */
using System;
using DbCustomLogger.Models;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using SYVIRO.Models.Enums;
using SYVIRO.Models.Models.LoggerCalculate;

namespace SYVIRO.Models
{
    public class MVLContext
        : IdentityDbContext<ApplicationUser, ApplicationRole, Guid>,
            SYVIRO.Models.Base.LoggerCalculate.ILoggerCalcEntites
    {
        /// <summary>
        /// Строка подключения для контекстов, создаваемых без параметров (new MVLContext()); задаётся программой при старте
        /// </summary>
        public static string ConnectionString { get; set; }

        // Код пишет и DateTime.Now, и DateTime.UtcNow: даты хранятся как timestamp without time zone, как в модели миграции
        static MVLContext()
        {
            // Set once per process before any context is used. With it, Npgsql maps every DateTime
            // to timestamp without time zone whatever its Kind, so values from both Now and UtcNow
            // can be written to these columns.
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        }

        /// <summary>
        /// Relies on ConnectionString being set before the context is first used, since
        /// OnConfiguring reads it then.
        /// </summary>
        public MVLContext() { }

        /// <summary>
        /// Used where options are supplied, typically through dependency injection; OnConfiguring
        /// then sees IsConfigured and leaves the connection alone.
        /// </summary>
        public MVLContext(DbContextOptions<MVLContext> options)
            : base(options) { }

        protected override void OnConfiguring(DbContextOptionsBuilder b)
        {
            if (!b.IsConfigured)
                b.UseNpgsql(ConnectionString);
            // Снимок модели миграции Initial записан EF Core 2.0; схема та же, различаются лишь соглашения провайдера
            b.ConfigureWarnings(w => w.Ignore(RelationalEventId.PendingModelChangesWarning));
        }

        protected override void OnModelCreating(ModelBuilder b)
        {
            // Identity's own configuration runs first so the calls below can override it; moving
            // this call after them would bring back Identity's defaults for the settings they
            // share.
            base.OnModelCreating(b);
            // ---- Identity (snapshot: AspNet*; custom nav Roles/Users; swapped keys) ----
            b.Entity<ApplicationUser>(e =>
            {
                // The user key is stored in the column UserId; a user belongs to a Dc and is
                // deleted with it by cascade.
                e.Property(x => x.Id).HasColumnName("UserId");
                e.HasOne(x => x.Dc)
                    .WithMany(d => d.Users)
                    .HasForeignKey(x => x.DcId)
                    .OnDelete(DeleteBehavior.Cascade);
                // The Roles navigation goes through the IdentityUserRole join rows under a named
                // constraint; deleting a user deletes its role links.
                e.HasMany(x => x.Roles)
                    .WithOne()
                    .HasForeignKey(r => r.UserId)
                    .HasConstraintName("FK_AspNetUserRoles_AspNetUsers_UserId")
                    .OnDelete(DeleteBehavior.Cascade);
            });
            b.Entity<ApplicationRole>(e =>
            {
                // Roles get the same treatment: key column RoleId, DisplayName up to 256
                // characters, and role links deleted with the role.
                e.Property(x => x.Id).HasColumnName("RoleId");
                e.Property(x => x.DisplayName).HasMaxLength(256);
                e.HasMany(x => x.Users)
                    .WithOne()
                    .HasForeignKey(r => r.RoleId)
                    .HasConstraintName("FK_AspNetUserRoles_AspNetRoles_RoleId")
                    .OnDelete(DeleteBehavior.Cascade);
            });
            b.Entity<Microsoft.AspNetCore.Identity.IdentityUserRole<Guid>>(e =>
            {
                // Primary key ordered RoleId then UserId; the alternate key adds a unique
                // constraint on the reverse order, so lookups by user are indexed as well.
                e.HasKey(x => new { x.RoleId, x.UserId });
                e.HasAlternateKey(x => new { x.UserId, x.RoleId });
                // The join table is placed in the schema dbo.
                e.ToTable("AspNetUserRoles", "dbo");
            });
            b.Entity<Microsoft.AspNetCore.Identity.IdentityUserLogin<Guid>>(e =>
            {
                // External logins use the same pattern: primary key ProviderKey then
                // LoginProvider, and an alternate key on the reverse order.
                e.HasKey(x => new { x.ProviderKey, x.LoginProvider });
                e.HasAlternateKey(x => new { x.LoginProvider, x.ProviderKey });
            });
            // ---- logs ----
            b.Entity<HistoryImport>(e =>
            {
                // HistoryImport is keyed by UpdateToken, so the import code's lookups by update
                // token hit the primary key; its ImportLog rows, configured next, are deleted with
                // it.
                e.HasKey(x => x.UpdateToken);
                e.Property(x => x.UserName).IsRequired().HasMaxLength(1000);
            });
            b.Entity<ImportLog>(e =>
            {
                e.Property(x => x.Id).HasColumnName("ImportLogId");
                e.Property(x => x.Message).HasMaxLength(1000);
                e.HasOne(x => x.Import)
                    .WithMany(h => h.Logs)
                    .HasForeignKey(x => x.HistoryImportID)
                    .OnDelete(DeleteBehavior.Cascade);
            });
            b.Entity<CalcApiLog>(e =>
            {
                e.Property(x => x.Id).HasColumnName("CalcApiLogId");
                // Dc and UserName are required (NOT NULL) and limited to 1024 characters.
                e.Property(x => x.Dc).IsRequired().HasMaxLength(1024);
                e.Property(x => x.UserName).IsRequired().HasMaxLength(1024);
                e.Property(x => x.Method).HasMaxLength(256);
            });
            b.Entity<CalcStepLog>(e =>
            {
                e.Property(x => x.Id).HasColumnName("CalcStepLogId");
                e.Property(x => x.ClassName).HasMaxLength(256);
                e.Property(x => x.Method).HasMaxLength(256);
                e.HasOne(x => x.Calculation)
                    .WithMany(c => c.Steps)
                    .HasForeignKey(x => x.CalculationId)
                    .OnDelete(DeleteBehavior.Cascade);
            });
            b.Entity<Setting>(e =>
            {
                // Settings rows are read and written by name through SiteSettings; Name and Value
                // are limited to 1024 characters, so a longer value fails on save.
                e.Property(x => x.Id).HasColumnName("SettingId");
                e.Property(x => x.Name).HasMaxLength(1024);
                e.Property(x => x.Value).HasMaxLength(1024);
                e.Property(x => x.Description).HasMaxLength(1024);
            });
            // ---- references (IsDel default: snapshot says HasDefaultValueSql("0") which PostgreSQL rejects for boolean) ----
            b.Entity<TypeAirPolution>(e =>
            {
                // Reference keys use ValueGeneratedNever, so the application must assign the Guid
                // before adding a row. The IsDel default of false applies when EF leaves the
                // column out of the insert.
                e.Property(x => x.Id).HasColumnName("TypeAirPolutionId").ValueGeneratedNever();
                e.Property(x => x.Name).HasMaxLength(150);
                e.Property(x => x.IsDel).HasDefaultValue(false);
            });
            b.Entity<TypeBarrier>(e =>
            {
                e.Property(x => x.Id).HasColumnName("TypeBarrierId").ValueGeneratedNever();
                e.Property(x => x.Name).HasMaxLength(150);
                e.Property(x => x.IsDel).HasDefaultValue(false);
            });
            b.Entity<TypeTerminalEquipment>(e =>
            {
                e.Property(x => x.Id)
                    .HasColumnName("TypeTerminalEquipmentId")
                    .ValueGeneratedNever();
                e.Property(x => x.Name).HasMaxLength(150);
                e.Property(x => x.IsDel).HasDefaultValue(false);
            });
            b.Entity<TypeTerrain>(e =>
            {
                e.Property(x => x.Id).HasColumnName("TypeTerrainId").ValueGeneratedNever();
                e.Property(x => x.Name).HasMaxLength(150);
                e.Property(x => x.IsDel).HasDefaultValue(false);
            });
            b.Entity<TypeTerrainForWind>(e =>
            {
                e.Property(x => x.Id).HasColumnName("TypeTerrainForWindId").ValueGeneratedNever();
                e.Property(x => x.Name).IsRequired().HasMaxLength(256);
                e.Property(x => x.IsDel).HasDefaultValue(false);
                // SortNumber gets the database default 1 when EF leaves it out of the insert.
                e.Property(x => x.SortNumber).HasDefaultValueSql("1");
            });
            b.Entity<TypeWire>(e =>
            {
                e.Property(x => x.Id).HasColumnName("TypeWireId").ValueGeneratedNever();
                e.Property(x => x.Brand).HasMaxLength(15);
                e.Property(x => x.Name).IsRequired().HasMaxLength(150);
                e.Property(x => x.IsDel).HasDefaultValue(false);
            });
            b.Entity<VoltageClass>(e =>
            {
                e.Property(x => x.Id).HasColumnName("VoltageClassId").ValueGeneratedNever();
                e.Property(x => x.IsDel).HasDefaultValue(false);
            });
            b.Entity<NormativeDocument>(e =>
            {
                e.Property(x => x.Id).HasColumnName("NormativeDocumentId").ValueGeneratedNever();
                e.Property(x => x.Name).HasMaxLength(256);
                e.Property(x => x.FullName).HasMaxLength(512);
                e.Property(x => x.IsDel).HasDefaultValue(false);
            });
            b.Entity<ApplicationFile>(e =>
            {
                e.Property(x => x.Id).HasColumnName("ApplicationFileId").ValueGeneratedNever();
                e.Property(x => x.Name).HasMaxLength(256);
                e.Property(x => x.Type).HasMaxLength(64);
            });
            // ---- data ----
            b.Entity<Dc>(e =>
            {
                e.Property(x => x.Id).HasColumnName("DcId");
                e.Property(x => x.Name).HasMaxLength(150);
            });
            b.Entity<DcLine>(e =>
            {
                // A Dc-line link is keyed by the pair, and the unique index keeps two lines of one
                // Dc from sharing a SortNumber.
                e.HasKey(x => new { x.DcID, x.LineId });
                e.HasIndex(x => new { x.DcID, x.SortNumber }).IsUnique();
            });
            b.Entity<Line>(e =>
            {
                e.Property(x => x.Id).HasColumnName("LineId").ValueGeneratedNever();
                e.Property(x => x.Name).HasMaxLength(1024);
                e.Property(x => x.NameFrom).HasMaxLength(255);
                e.Property(x => x.NameTo).HasMaxLength(255);
                e.Property(x => x.UniqueLineID).HasMaxLength(10);
                // Database defaults (SortNumber 1, TypeEquipmentConnection StraightStraight) apply
                // when EF leaves the column out of the insert, which it does for a property still
                // at its CLR default.
                e.Property(x => x.SortNumber).HasDefaultValueSql("1");
                e.Property(x => x.TypeEquipmentConnection)
                    .HasDefaultValue(ETypeLineEqConnection.StraightStraight);
                // Restrict: a voltage class that still has lines can't be deleted.
                e.HasOne(x => x.VoltageClass)
                    .WithMany(v => v.Lines)
                    .HasForeignKey(x => x.VoltageClassId)
                    .HasConstraintName("FK_Line_VoltageClass")
                    .OnDelete(DeleteBehavior.Restrict);
            });
            b.Entity<Span>(e =>
            {
                // The span key is assigned by the application, as the import does with
                // Guid.NewGuid().
                e.Property(x => x.Id).HasColumnName("SpanId").ValueGeneratedNever();
                // Both support numbers are required and limited to 50 characters.
                e.Property(x => x.NumberSupport1).IsRequired().HasMaxLength(50);
                e.Property(x => x.NumberSupport2).IsRequired().HasMaxLength(50);
                e.Property(x => x.Phase).HasMaxLength(10);
                e.Property(x => x.SortNumber).HasDefaultValueSql("1");
                // The column is named TypeTerrainForWindID and has a fixed id as its SQL default.
                e.Property(x => x.TypeTerrainForWindId)
                    .HasColumnName("TypeTerrainForWindID")
                    .HasDefaultValueSql("'d5207af3-d314-48ed-b903-63b2e3978ff4'");
                // Deleting a line cascades to its spans, from spans to their metering conditions,
                // reliefs and barriers, and from metering conditions to their building points.
                e.HasOne(x => x.Line)
                    .WithMany(l => l.Spans)
                    .HasForeignKey(x => x.LineId)
                    .HasConstraintName("FK_Span_Line")
                    .OnDelete(DeleteBehavior.Cascade);
                // The reference types of a span are protected by Restrict: a wind terrain type,
                // terrain type or wire still used by a span can't be deleted.
                e.HasOne(x => x.TypeTerrainForWind)
                    .WithMany(t => t.Spans)
                    .HasForeignKey(x => x.TypeTerrainForWindId)
                    .HasConstraintName("FK_Span_TypeTerrainForWind")
                    .OnDelete(DeleteBehavior.Restrict);
                e.HasOne(x => x.TypeTerrain)
                    .WithMany(t => t.Spans)
                    .HasForeignKey(x => x.TypeTerrainId)
                    .HasConstraintName("FK_Span_TypeTerrain")
                    .OnDelete(DeleteBehavior.Restrict);
                e.HasOne(x => x.Wire)
                    .WithMany(w => w.Spans)
                    .HasForeignKey(x => x.WireId)
                    .HasConstraintName("FK_Span_Wire")
                    .OnDelete(DeleteBehavior.Restrict);
            });
            b.Entity<Wire>(e =>
            {
                e.Property(x => x.Id).HasColumnName("WireId").ValueGeneratedNever();
                e.Property(x => x.Name).HasMaxLength(512);
                // A new wire saved with EmergencyHeatingTemperature 0 gets 90 from the database,
                // and PermissibleHeatingTemperature 0 gets 70, because EF omits properties still
                // at their CLR default when a default value is configured.
                e.Property(x => x.EmergencyHeatingTemperature).HasDefaultValue(90f);
                e.Property(x => x.PermissibleHeatingTemperature).HasDefaultValue(70f);
                e.HasOne(x => x.TypeWire)
                    .WithMany(t => t.Wires)
                    .HasForeignKey(x => x.TypeWireId)
                    .HasConstraintName("FK_Wire_TypeWire");
            });
            b.Entity<MeteringCondition>(e =>
            {
                e.Property(x => x.Id).HasColumnName("MeteringConditionId").ValueGeneratedNever();
                // DateMetering is stored as timestamp without time zone, matching the legacy
                // timestamp switch set in the static constructor.
                e.Property(x => x.DateMetering).HasColumnType("timestamp without time zone"); // snapshot: "datetime" (invalid in PostgreSQL)
                e.Property(x => x.TensionWire).HasDefaultValueSql("'0'");
                // Without ValueGeneratedNever, EF would treat false as unset and omit it, and the
                // database would store TRUE; the same holds for IsWork further down.
                e.Property(x => x.Using).HasDefaultValueSql("'TRUE'").ValueGeneratedNever(); // false из диалога тоже записывается
                e.Property(x => x.TypeAirPolutionId)
                    .HasDefaultValueSql("'E2A2DBC7-30BA-41EF-8C14-6AB369BF6869'");
                e.HasOne(x => x.Span)
                    .WithMany(s => s.MeteringConditions)
                    .HasForeignKey(x => x.SpanId)
                    .HasConstraintName("FK_MeteringConditions_Span")
                    .OnDelete(DeleteBehavior.Cascade);
                e.HasOne(x => x.TypeAirPolution)
                    .WithMany(t => t.MeteringConditions)
                    .HasForeignKey(x => x.TypeAirPolutionId)
                    .HasConstraintName("FK_MeteringConditions_TypeAirPolution")
                    .OnDelete(DeleteBehavior.Restrict);
            });
            b.Entity<PointBuildingSpan>(e =>
            {
                e.Property(x => x.Id).HasColumnName("PointBuildingSpanId").ValueGeneratedNever();
                e.HasOne(x => x.MeteringCondition)
                    .WithMany(m => m.PointBuildingSpans)
                    .HasForeignKey(x => x.MeteringConditionsId)
                    .HasConstraintName("FK_PointBuildingSpan_MeteringConditions")
                    .OnDelete(DeleteBehavior.Cascade);
            });
            b.Entity<Relief>(e =>
            {
                e.Property(x => x.Id).HasColumnName("ReliefId").ValueGeneratedNever();
                e.HasOne(x => x.Span)
                    .WithMany(s => s.Reliefs)
                    .HasForeignKey(x => x.SpanId)
                    .HasConstraintName("FK_Relief_Span")
                    .OnDelete(DeleteBehavior.Cascade);
            });
            b.Entity<Barrier>(e =>
            {
                e.Property(x => x.Id).HasColumnName("BarrierId").ValueGeneratedNever();
                // The relief link has no explicit delete rule, so EF's convention for this
                // relationship applies; the span link below cascades.
                e.HasOne(x => x.Relief)
                    .WithMany(r => r.Barriers)
                    .HasForeignKey(x => x.ReliefId)
                    .HasConstraintName("FK_Barrier_Relief");
                e.HasOne(x => x.Span)
                    .WithMany(s => s.Barriers)
                    .HasForeignKey(x => x.SpanId)
                    .HasConstraintName("FK_Barrier_Span")
                    .OnDelete(DeleteBehavior.Cascade);
                // Deleting a barrier type deletes its barriers, unlike the Restrict rules on a
                // span's references.
                e.HasOne(x => x.TypeBarrier)
                    .WithMany(t => t.Barriers)
                    .HasForeignKey(x => x.TypeBarrierId)
                    .HasConstraintName("FK_Barrier_TypeBarrier")
                    .OnDelete(DeleteBehavior.Cascade);
            });
            b.Entity<AllowableDistanceBarrier>(e =>
            {
                e.Property(x => x.Id)
                    .HasColumnName("AllowableDistanceBarrierId")
                    .ValueGeneratedNever();
                // The primary key constraint is named PK_AllowableDistanceBarrier; these rows are
                // deleted with their barrier type or voltage class.
                e.HasKey(x => x.Id).HasName("PK_AllowableDistanceBarrier");
                e.HasOne(x => x.TypeBarrier)
                    .WithMany(t => t.AllowableDistanceBarriers)
                    .HasForeignKey(x => x.TypeBarrierId)
                    .HasConstraintName("FK_AllowableDistanceBarrier_TypeBarrier")
                    .OnDelete(DeleteBehavior.Cascade);
                e.HasOne(x => x.VoltageClass)
                    .WithMany(v => v.AllowableDistanceBarriers)
                    .HasForeignKey(x => x.VoltageClassId)
                    .HasConstraintName("FK_AllowableDistanceBarrier_VoltageClass")
                    .OnDelete(DeleteBehavior.Cascade);
            });
            b.Entity<AllowableDistanceGround>(e =>
            {
                e.Property(x => x.Id)
                    .HasColumnName("AllowableDistanceGroundId")
                    .ValueGeneratedNever();
                // The same arrangement applies to ground distances: a named primary key, with rows
                // deleted with their terrain type or voltage class.
                e.HasKey(x => x.Id).HasName("PK_AllowableDistanceGround");
                e.HasOne(x => x.TypeTerrain)
                    .WithMany(t => t.AllowableDistanceGrounds)
                    .HasForeignKey(x => x.TypeTerrainId)
                    .HasConstraintName("FK_AllowableDistanceGround_TypeTerrain")
                    .OnDelete(DeleteBehavior.Cascade);
                e.HasOne(x => x.VoltageClass)
                    .WithMany(v => v.AllowableDistanceGrounds)
                    .HasForeignKey(x => x.VoltageClassId)
                    .HasConstraintName("FK_AllowableDistanceGround_VoltageClass")
                    .OnDelete(DeleteBehavior.Cascade);
            });
            b.Entity<CorrectionFactorWind>(e =>
            {
                e.Property(x => x.Id).HasColumnName("CorrectionFactorWindId").ValueGeneratedNever();
                // Restrict: a wind terrain type with correction factors can't be deleted.
                e.HasOne(x => x.TypeTerrainForWind)
                    .WithMany(t => t.CorrectionFactorWinds)
                    .HasForeignKey(x => x.TypeTerrainForWindId)
                    .HasConstraintName("FK_CorrectionFactorWind_TypeTerrainForWind")
                    .OnDelete(DeleteBehavior.Restrict);
            });
            b.Entity<CurrentLoad>(e =>
            {
                e.Property(x => x.Id).HasColumnName("CurrentLoadId").ValueGeneratedNever();
                // Current loads are deleted with their terminal equipment.
                e.HasOne(x => x.TerminalEquipment)
                    .WithMany(t => t.CurrentLoads)
                    .HasForeignKey(x => x.TerminalEquipmentId)
                    .HasConstraintName("FK_CurrentLoadMaximum_TerminalEquipment")
                    .OnDelete(DeleteBehavior.Cascade);
            });
            b.Entity<TerminalEquipment>(e =>
            {
                e.Property(x => x.Id).HasColumnName("TerminalEquipmentId").ValueGeneratedNever();
                e.Property(x => x.Description).HasMaxLength(250);
                e.Property(x => x.Name).HasMaxLength(150);
                // Deleting a terminal equipment type cascades to its equipment and, through the
                // rule above, to their current loads.
                e.HasOne(x => x.TypeTerminalEquipment)
                    .WithMany(t => t.TerminalEquipments)
                    .HasForeignKey(x => x.TypeTerminalEquipmentId)
                    .HasConstraintName("FK_TerminalEquipment_TypeTerminalEquipment")
                    .OnDelete(DeleteBehavior.Cascade);
            });
            b.Entity<ElementTerminalEquipment>(e =>
            {
                e.Property(x => x.Id)
                    .HasColumnName("ElementTerminalEquipmentId")
                    .ValueGeneratedNever();
                e.Property(x => x.CodeWorkplace).HasMaxLength(255);
                e.Property(x => x.Name).HasMaxLength(255);
                // A new element saved with Count 0 is stored as 1, since EF omits the CLR default
                // and the database default applies.
                e.Property(x => x.Count).HasDefaultValue(1);
                e.Property(x => x.IsWork).HasDefaultValueSql("'TRUE'").ValueGeneratedNever(); // false из диалога тоже записывается
                // Elements are deleted with their line; the link to TerminalEquipment has no
                // explicit delete rule.
                e.HasOne(x => x.Line)
                    .WithMany(l => l.ElementTerminalEquipments)
                    .HasForeignKey(x => x.LineId)
                    .HasConstraintName("FK_ElementTerminalEquipment_Line")
                    .OnDelete(DeleteBehavior.Cascade);
                e.HasOne(x => x.TerminalEquipment)
                    .WithMany(t => t.ElementTerminalEquipments)
                    .HasForeignKey(x => x.TerminalEquipmentId)
                    .HasConstraintName("FK_ElementTerminalEquipment_TerminalEquipment");
            });
            b.Entity<ImportIgnoreSetting>(e =>
            {
                e.Property(x => x.Id).HasColumnName("ImportIgnoreSettingId");
                e.Property(x => x.Value).HasMaxLength(1024);
            });
            b.Entity<Claim>(e =>
            {
                // Num is filled by a PostgreSQL identity column (BY DEFAULT), so the application
                // leaves it unset on insert.
                e.Property(x => x.Num).ValueGeneratedOnAdd().UseIdentityByDefaultColumn(); // snapshot: ValueGeneratedOnAdd (serial under Npgsql 2.x)
                // Restrict: a user who has claims can't be deleted; the ClaimStatus link uses EF's
                // conventions.
                e.HasOne(x => x.User)
                    .WithMany()
                    .HasForeignKey(x => x.UserId)
                    .OnDelete(DeleteBehavior.Restrict);
                e.HasOne(x => x.ClaimStatus).WithMany().HasForeignKey(x => x.ClaimStatusId);
            });
            // Comments written by a user likewise block deleting that user.
            b.Entity<ClaimCommentary>(e =>
                e.HasOne(x => x.User)
                    .WithMany()
                    .HasForeignKey(x => x.UserId)
                    .OnDelete(DeleteBehavior.Restrict)
            );
            // The claim-attachment link is keyed by both ids, so an attachment is linked to a
            // given claim at most once.
            b.Entity<ClaimClaimAttachment>(e =>
                e.HasKey(x => new { x.ClaimId, x.ClaimAttachmentId })
            );
        }

        public DbSet<Line> Lines { get; set; }
        /// <summary>
        /// Queried by LineID in the span import, which adds new spans here and updates stored ones.
        /// </summary>
        public DbSet<Span> Spans { get; set; }
        public DbSet<Wire> Wires { get; set; }
        public DbSet<TypeWire> TypeWires { get; set; }
        public DbSet<ElementTerminalEquipment> ElementTerminalEquipment { get; set; }
        public DbSet<MeteringCondition> MeteringConditions { get; set; }
        public DbSet<Dc> Dcs { get; set; }
        public DbSet<DcLine> DcLine { get; set; }
        public DbSet<Claim> Claims { get; set; }
        public DbSet<ClaimAttachment> ClaimAttachments { get; set; }
        public DbSet<ClaimCategory> ClaimCategories { get; set; }
        public DbSet<ClaimClaimAttachment> ClaimClaimAttachments { get; set; }
        public DbSet<ClaimCommentary> ClaimCommentaries { get; set; }
        public DbSet<ClaimStatus> ClaimStatuses { get; set; }
        public DbSet<TypeAirPolution> TypeAirPolutions { get; set; }
        public DbSet<NormativeDocument> NormativeDocuments { get; set; }
        public DbSet<TerminalEquipment> TerminalEquipments { get; set; }
        public DbSet<VoltageClass> VoltageClasses { get; set; }
        public DbSet<TypeTerminalEquipment> TypeTerminalEquipments { get; set; }
        public DbSet<PointBuildingSpan> PointBuildingSpan { get; set; }
        public DbSet<CorrectionFactorWind> CorrectionFactorWinds { get; set; }
        public DbSet<Barrier> Barriers { get; set; }
        public DbSet<AllowableDistanceBarrier> AllowableDistanceBarriers { get; set; }
        public DbSet<AllowableDistanceGround> AllowableDistanceGrounds { get; set; }
        public DbSet<TypeTerrain> TypeTerrains { get; set; }
        public DbSet<TypeTerrainForWind> TypeTerrainForWind { get; set; }
        public DbSet<TypeBarrier> TypeBarriers { get; set; }
        public DbSet<Relief> Reliefs { get; set; }
        public DbSet<CurrentLoad> CurrentsLoad { get; set; }
        public DbSet<ApplicationFile> Files { get; set; }
        public DbSet<ImportIgnoreSetting> ImportIgnoreSettings { get; set; }
        /// <summary>
        /// Backing table for SiteSettings and CalculateSetting, looked up by Name.
        /// </summary>
        public DbSet<Setting> Settings { get; set; }
        public DbSet<CustomLog> Logs { get; set; }
        public DbSet<ImportLog> ImportLogs { get; set; }
        /// <summary>
        /// Looked up by UpdateToken at the end of an import to record its result.
        /// </summary>
        public DbSet<HistoryImport> HistoryImports { get; set; }
        public DbSet<CalcApiLog> CalculateLogs { get; set; }
        public DbSet<CalcStepLog> CalculateStepLogs { get; set; }
    }
}
