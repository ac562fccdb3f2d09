/*
 * Adds a join table whose rows each pair one Tsks row with one UserSupervisors row by their
 * integer Id keys.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    public partial class DispositionAuthTaskSupervisor : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both columns are required, so a link row cannot exist without both ends.
            migrationBuilder.CreateTable(
                name: "DispositionAuthorizationTaskSupervisors",
                columns: table => new
                {
                    Tsk_Id = table.Column<int>(type: "int", nullable: false),
                    UserSupervisor_Id = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key makes each pair unique: inserting (5, 2) a second time is
                    // rejected, though (5, 3) is allowed.
                    table.PrimaryKey("PK_DispositionAuthorizationTaskSupervisors", x => new { x.Tsk_Id, x.UserSupervisor_Id });
                    // Deleting a Tsks row also deletes its link rows through the database cascade.
                    table.ForeignKey(
                        name: "FK_DispositionAuthorizationTaskSupervisors_Tsks_Tsk_Id",
                        column: x => x.Tsk_Id,
                        principalTable: "Tsks",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a UserSupervisors row likewise deletes its link rows.
                    table.ForeignKey(
                        name: "FK_DispositionAuthorizationTaskSupervisors_UserSupervisors_UserSupervisor_Id",
                        column: x => x.UserSupervisor_Id,
                        principalTable: "UserSupervisors",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });
        }
    }
}
