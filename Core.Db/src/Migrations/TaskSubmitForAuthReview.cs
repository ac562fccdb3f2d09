/*
 * Adds two non-nullable bit flags to the Tsks table, and on rollback removes them again, so Up and
 * Down mirror each other column for column.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230313084104_TaskSubmitForAuthReview")]
    public partial class TaskSubmitForAuthReview : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A default is needed because existing rows must get a value when a non-nullable
            // column is added; they all start as false.
            migrationBuilder.AddColumn<bool>(
                name: "IsSubmittedForAuthReview",
                table: "Tsks",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // The same false default fills this flag on every existing row.
            migrationBuilder.AddColumn<bool>(
                name: "IsCaseOfficerNotified",
                table: "Tsks",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any flag values stored since Up ran.
            migrationBuilder.DropColumn(
                name: "IsSubmittedForAuthReview",
                table: "Tsks");

            migrationBuilder.DropColumn(
                name: "IsCaseOfficerNotified",
                table: "Tsks");
        }
    }
}
