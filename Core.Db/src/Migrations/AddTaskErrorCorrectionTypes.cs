/*
 * Adds error correction actions as an EF Core migration for SQL Server. It creates a table of
 * named actions, a link table pairing action ids with organization ids, and an optional reference
 * from task attachments to an action. Up builds the column, tables, indexes and foreign key in
 * that order, then seeds default actions and links them to organizations. Down removes the same
 * objects in reverse dependency order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230117150018_AddTaskErrorCorrectionTypes")]
    public partial class AddTaskErrorCorrectionTypes : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing attachment rows stay valid with no action
            // assigned.
            migrationBuilder.AddColumn<long>(
                name: "ErrorCorrectionActionId",
                table: "TaskAttachments",
                type: "bigint",
                nullable: true);

            // The SQL Server identity is seeded at 1 and steps by 1, so the seed insert below
            // gives only Name and the database assigns Id.
            migrationBuilder.CreateTable(
                name: "ErrorCorrectionActions",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ErrorCorrectionActions", x => x.Id);
                });

            // Each row pairs one action id with one organization id; this table is filled by the
            // seed SQL at the end of Up.
            migrationBuilder.CreateTable(
                name: "ErrorCorrectionActionOrganizations",
                columns: table => new
                {
                    ErrorCorrectionAction_Id = table.Column<long>(type: "bigint", nullable: false),
                    Organization_Id = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                });

            migrationBuilder.CreateIndex(
                name: "IX_TaskAttachments_ErrorCorrectionActionId",
                table: "TaskAttachments",
                column: "ErrorCorrectionActionId");

            migrationBuilder.CreateIndex(
                name: "IX_ErrorCorrectionActionOrganizations_Organization_Id",
                table: "ErrorCorrectionActionOrganizations",
                column: "Organization_Id");

            // This must run after ErrorCorrectionActions is created, because the key points at
            // that table's Id.
            migrationBuilder.AddForeignKey(
                name: "FK_TaskAttachments_ErrorCorrectionActions_ErrorCorrectionActionId",
                table: "TaskAttachments",
                column: "ErrorCorrectionActionId",
                principalTable: "ErrorCorrectionActions",
                principalColumn: "Id");

            // The check on one default name skips the whole block if that action already exists.
            // The cross join links each action to each organization: 3 actions and 4 organizations
            // give 12 rows, and zero organizations gives none.
            migrationBuilder.Sql(@"
                IF NOT EXISTS (select * FROM ErrorCorrectionActions WHERE Name = 'Must be Rendered Safe')
                BEGIN
                    --Default Actions
                    INSERT INTO ErrorCorrectionActions (Name) VALUES ('Must be Rendered Safe'), ('Seal Requires Signature and Date'), ('Package Must be Sealed');

                    --Add all defaults Actions to all organizations on the system
                    INSERT INTO ErrorCorrectionActionOrganizations (Organization_Id, ErrorCorrectionAction_Id) select o.Id, e.Id from ErrorCorrectionActions as e, Organizations as o;
                END            
            ");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The key is dropped before ErrorCorrectionActions, since a table still referenced by
            // a foreign key cannot be dropped.
            migrationBuilder.DropForeignKey(
                name: "FK_TaskAttachments_ErrorCorrectionActions_ErrorCorrectionActionId",
                table: "TaskAttachments");

            migrationBuilder.DropTable(
                name: "ErrorCorrectionActionOrganizations");

            migrationBuilder.DropTable(
                name: "ErrorCorrectionActions");

            // The index is removed before the column it covers is dropped.
            migrationBuilder.DropIndex(
                name: "IX_TaskAttachments_ErrorCorrectionActionId",
                table: "TaskAttachments");

            migrationBuilder.DropColumn(
                name: "ErrorCorrectionActionId",
                table: "TaskAttachments");
        }
    }
}
