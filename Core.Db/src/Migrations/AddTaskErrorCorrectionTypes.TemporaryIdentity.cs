/*
 * Applies a schema change through Entity Framework Core for the TrackerContext model. It adds a
 * nullable TemporaryIdentity text column to Tasks and to ProjectEmployees and indexes each one. It
 * then creates a join table that links error correction actions to organizations.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230117150018_AddTaskErrorCorrectionTypes")]
    public partial class AddTaskErrorCorrectionTypes : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing rows get NULL and need no default. 450 nvarchar
            // characters take at most 900 bytes, which keeps the column small enough to index in
            // SQL Server.
            migrationBuilder.AddColumn<string>(
                name: "TemporaryIdentity",
                table: "Tasks",
                type: "nvarchar(450)",
                nullable: true);
            migrationBuilder.AddColumn<string>(
                name: "TemporaryIdentity",
                table: "ProjectEmployees",
                type: "nvarchar(450)",
                nullable: true);

            // These indexes are not unique, so several rows may share one TemporaryIdentity value.
            // Each index must come after the AddColumn call for its column.
            migrationBuilder.CreateIndex(
                name: "IX_Tasks_TemporaryIdentity",
                table: "Tasks",
                column: "TemporaryIdentity");
            migrationBuilder.CreateIndex(
                name: "IX_ProjectEmployees_TemporaryIdentity",
                table: "ProjectEmployees",
                column: "TemporaryIdentity");

            migrationBuilder.CreateTable(
                name: "ErrorCorrectionActionOrganizations",
                columns: table => new
                {
                    ErrorCorrectionAction_Id = table.Column<int>(nullable: false),
                    Organization_Id = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // The composite key stops the same action and organization pair from being
                    // stored twice.
                    table.PrimaryKey("PK_ErrorCorrectionActionOrganizations", x => new { x.ErrorCorrectionAction_Id, x.Organization_Id });
                    // With cascade, deleting an action or an organization also deletes its link
                    // rows.
                    table.ForeignKey(
                        name: "FK_ErrorCorrectionActionOrganizations_ErrorCorrectionActions_ErrorCorrectionAction_Id",
                        column: x => x.ErrorCorrectionAction_Id,
                        principalTable: "ErrorCorrectionActions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ErrorCorrectionActionOrganizations_Organizations_Organization_Id",
                        column: x => x.Organization_Id,
                        principalTable: "Organizations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });
        }
    }
}
