/*
 * Adds an organization-level item sharing switch and a table of access rows, each linking a source
 * organization to a destination organization along with the users who created and last updated it.
 * Up adds the Organizations column first, then the table, its keys and an index per foreign key
 * column. Down removes the same objects in the reverse order, so the two methods leave the schema
 * as it was.
 */
#nullable disable

using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20220701145044_AddOrganizationItemSharingAccess")]
public partial class AddOrganizationItemSharingAccess : Migration
{
    /// <summary>
    /// Applies the schema change; every step runs in sequence against the same database.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Non-nullable with a default of false, so every existing organization row gets false and
        // sharing starts switched off.
        migrationBuilder.AddColumn<bool>(
            name: "IsOrganizationItemSharingOn",
            table: "Organizations",
            type: "bit",
            nullable: false,
            defaultValue: false);

        // Identity "1, 1" makes Id start at 1 and rise by 1 per row. DateTimeUpdated and
        // RecordVersion allow null, so a row can exist with no update recorded.
        migrationBuilder.CreateTable(
            name: "OrganizationItemSharingAccesses",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("SqlServer:Identity", "1, 1"),
                UserIdCreated = table.Column<long>(type: "bigint", nullable: false),
                UserIdUpdated = table.Column<long>(type: "bigint", nullable: false),
                DestinationOrganizationId = table.Column<long>(type: "bigint", nullable: false),
                DateTimeCreated = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false),
                DateTimeUpdated = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: true),
                SourceOrganizationId = table.Column<long>(type: "bigint", nullable: false),
                RecordVersion = table.Column<long>(type: "bigint", nullable: true)
            },
            constraints: table =>
            {
                // Id alone is the key, so nothing here stops two rows from having the same source
                // and destination pair.
                table.PrimaryKey("PK_OrganizationItemSharingAccesses", x => x.Id);
                // Cascade: deleting a user also deletes the access rows that user created.
                table.ForeignKey(
                    name: "FK_OrganizationItemSharingAccesses_AspNetUsers_UserIdCreated",
                    column: x => x.UserIdCreated,
                    principalTable: "AspNetUsers",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
                // Restrict: a user named as the last updater of any row cannot be deleted until
                // those rows are changed or removed.
                table.ForeignKey(
                    name: "FK_OrganizationItemSharingAccesses_AspNetUsers_UserIdUpdated",
                    column: x => x.UserIdUpdated,
                    principalTable: "AspNetUsers",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Restrict);
                // Restrict on both organization keys: an organization that appears as source or
                // destination in any row cannot be deleted while that row exists.
                table.ForeignKey(
                    name: "FK_OrganizationItemSharingAccesses_Organizations_DestinationOrganizationId",
                    column: x => x.DestinationOrganizationId,
                    principalTable: "Organizations",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Restrict);
                table.ForeignKey(
                    name: "FK_OrganizationItemSharingAccesses_Organizations_SourceOrganizationId",
                    column: x => x.SourceOrganizationId,
                    principalTable: "Organizations",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Restrict);
            });

        // Each of the four foreign key columns gets its own single-column index, which supports
        // lookups and referential checks on that column.
        migrationBuilder.CreateIndex(
            name: "IX_OrganizationItemSharingAccesses_DestinationOrganizationId",
            table: "OrganizationItemSharingAccesses",
            column: "DestinationOrganizationId");

        migrationBuilder.CreateIndex(
            name: "IX_OrganizationItemSharingAccesses_SourceOrganizationId",
            table: "OrganizationItemSharingAccesses",
            column: "SourceOrganizationId");

        migrationBuilder.CreateIndex(
            name: "IX_OrganizationItemSharingAccesses_UserIdCreated",
            table: "OrganizationItemSharingAccesses",
            column: "UserIdCreated");

        migrationBuilder.CreateIndex(
            name: "IX_OrganizationItemSharingAccesses_UserIdUpdated",
            table: "OrganizationItemSharingAccesses",
            column: "UserIdUpdated");
    }

    /// <summary>
    /// Reverts Up. Dropping the table discards all access rows, and dropping the column loses every
    /// organization's switch value.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Indexes are dropped before the table that holds them.
        migrationBuilder.DropIndex(
            name: "IX_OrganizationItemSharingAccesses_DestinationOrganizationId",
            table: "OrganizationItemSharingAccesses");

        migrationBuilder.DropIndex(
            name: "IX_OrganizationItemSharingAccesses_SourceOrganizationId",
            table: "OrganizationItemSharingAccesses");

        migrationBuilder.DropIndex(
            name: "IX_OrganizationItemSharingAccesses_UserIdCreated",
            table: "OrganizationItemSharingAccesses");

        migrationBuilder.DropIndex(
            name: "IX_OrganizationItemSharingAccesses_UserIdUpdated",
            table: "OrganizationItemSharingAccesses");

        migrationBuilder.DropTable(
            name: "OrganizationItemSharingAccesses");

        // Runs last, mirroring Up, where this column was added first.
        migrationBuilder.DropColumn(
            name: "IsOrganizationItemSharingOn",
            table: "Organizations");
    }
}
