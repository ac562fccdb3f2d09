/*
 * Schema migration that ties supervisor rows to an organization: Up empties UserSupervisors, then
 * adds a required OrganizationId column with an index and a cascading foreign key to
 * Organizations; Down removes these in reverse order.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20221008041934_UserSupervisorOrgLink")]
    public partial class UserSupervisorOrgLink : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Emptying the table first means the foreign key below never meets rows holding the
            // default OrganizationId of 0, which would fail unless an organization with Id 0
            // exists; Down does not restore these rows.
            migrationBuilder.Sql(@"
                             delete from dbo.UserSupervisors
                    ");

            migrationBuilder.AddColumn<long>(
                name: "OrganizationId",
                table: "UserSupervisors",
                type: "bigint",
                nullable: false,
                defaultValue: 0L);

            migrationBuilder.CreateIndex(
                name: "IX_UserSupervisors_OrganizationId",
                table: "UserSupervisors",
                column: "OrganizationId");

            migrationBuilder.AddForeignKey(
                name: "FK_UserSupervisors_Organizations_OrganizationId",
                table: "UserSupervisors",
                column: "OrganizationId",
                principalTable: "Organizations",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The key goes first because the column cannot be dropped while a constraint still
            // references it.
            migrationBuilder.DropForeignKey(
                name: "FK_UserSupervisors_Organizations_OrganizationId",
                table: "UserSupervisors");

            migrationBuilder.DropIndex(
                name: "IX_UserSupervisors_OrganizationId",
                table: "UserSupervisors");

            migrationBuilder.DropColumn(
                name: "OrganizationId",
                table: "UserSupervisors");
        }
    }
}
