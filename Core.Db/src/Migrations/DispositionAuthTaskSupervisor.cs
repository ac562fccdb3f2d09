/*
 * Adds a table pairing disposition authorization task ids with supervisor user ids, plus an index
 * on the supervisor column; Down undoes Up by dropping the table.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

// ReSharper disable All

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230216140550_DispositionAuthTaskSupervisor")]
    public partial class DispositionAuthTaskSupervisor : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both columns are non-null bigint; the constraints callback is empty, so this
            // migration gives the table no primary or foreign key.
            migrationBuilder.CreateTable(
                name: "DispositionAuthorizationTaskSupervisors",
                columns: table => new
                {
                    DispositionAuthorizationTask_Id = table.Column<long>(type: "bigint", nullable: false),
                    UserSupervisor_Id = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                });

            // Must run after CreateTable since it targets that table; it speeds lookups by
            // supervisor id.
            migrationBuilder.CreateIndex(
                name: "IX_DispositionAuthorizationTaskSupervisors_UserSupervisor_Id",
                table: "DispositionAuthorizationTaskSupervisors",
                column: "UserSupervisor_Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its index, so no separate DropIndex is needed.
            migrationBuilder.DropTable(
                name: "DispositionAuthorizationTaskSupervisors");
        }
    }
}
