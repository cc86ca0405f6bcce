using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace TalviLix.Migrations
{
    public partial class Initial : Migration
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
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

            migrationBuilder.DropTable(
                name: "AspNetUserRoles",
                schema: "dbo");

            migrationBuilder.DropTable(
                name: "Reliefs");

            migrationBuilder.DropTable(
                name: "TypeBarriers");

            migrationBuilder.DropTable(
                name: "CalculateLogs");

            migrationBuilder.DropTable(
                name: "ClaimAttachments");

            migrationBuilder.DropTable(
                name: "Claims");

            migrationBuilder.DropTable(
                name: "TerminalEquipments");

            migrationBuilder.DropTable(
                name: "HistoryImports");

            migrationBuilder.DropTable(
                name: "MeteringConditions");

            migrationBuilder.DropTable(
                name: "AspNetRoles");

            migrationBuilder.DropTable(
                name: "ClaimCategories");

            migrationBuilder.DropTable(
                name: "ClaimStatuses");

            migrationBuilder.DropTable(
                name: "AspNetUsers");

            migrationBuilder.DropTable(
                name: "TypeTerminalEquipments");

            migrationBuilder.DropTable(
                name: "Spans");

            migrationBuilder.DropTable(
                name: "TypeAirPolutions");

            migrationBuilder.DropTable(
                name: "Dcs");

            migrationBuilder.DropTable(
                name: "Lines");

            migrationBuilder.DropTable(
                name: "TypeTerrainForWind");

            migrationBuilder.DropTable(
                name: "TypeTerrains");

            migrationBuilder.DropTable(
                name: "Wires");

            migrationBuilder.DropTable(
                name: "VoltageClasses");

            migrationBuilder.DropTable(
                name: "NormativeDocuments");

            migrationBuilder.DropTable(
                name: "TypeWires");

            migrationBuilder.DropTable(
                name: "Files");
        }
    }
}
