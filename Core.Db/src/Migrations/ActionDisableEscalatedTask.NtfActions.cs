/*
 * Adds a required boolean DisableEscalatedTask column to the NtfActions table when applied and
 * removes it on rollback, so Up and Down mirror each other.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230713061702_ActionDisableEscalatedTask")]
    public partial class ActionDisableEscalatedTask : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The false default fills existing rows, which a non-nullable column needs when the
            // table already holds data.
            migrationBuilder.AddColumn<bool>(
                name: "DisableEscalatedTask",
                table: "NtfActions",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every stored flag value.
            migrationBuilder.DropColumn(
                name: "DisableEscalatedTask",
                table: "NtfActions");
        }
    }
}
