/*
 * Adds an optional link from each CheckOuts row to an Organizations row. Up adds a nullable bigint
 * column, indexes it and ties it to Organizations.Id, while Down removes the key, the index and
 * the column in reverse order.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220915114915_UpdateCheckOutTable")]
    public partial class UpdateCheckOutTable : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing CheckOuts rows stay valid with no value.
            migrationBuilder.AddColumn<long>(
                name: "DestinationOrganizationId",
                table: "CheckOuts",
                type: "bigint",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_CheckOuts_DestinationOrganizationId",
                table: "CheckOuts",
                column: "DestinationOrganizationId");

            // NoAction means the database does not cascade or clear the link, so deleting an
            // Organizations row that a checkout still references fails.
            migrationBuilder.AddForeignKey(
                name: "FK_CheckOuts_Organizations_DestinationOrganizationId",
                table: "CheckOuts",
                column: "DestinationOrganizationId",
                principalTable: "Organizations",
                principalColumn: "Id",
                onDelete: ReferentialAction.NoAction);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The key goes first because the column cannot be dropped while the key still
            // references it.
            migrationBuilder.DropForeignKey(
                name: "FK_CheckOuts_Organizations_DestinationOrganizationId",
                table: "CheckOuts");

            migrationBuilder.DropIndex(
                name: "IX_CheckOuts_DestinationOrganizationId",
                table: "CheckOuts");

            migrationBuilder.DropColumn(
                name: "DestinationOrganizationId",
                table: "CheckOuts");
        }
    }
}
