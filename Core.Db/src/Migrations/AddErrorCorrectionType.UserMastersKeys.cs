/*
 * An Entity Framework Core schema migration: Up adds a non-nullable integer column
 * ErrorCorrectionType to the UserMastersKeys table, and Down removes it, reversing Up.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20221106195036_AddErrorCorrectionType")]
    public partial class AddErrorCorrectionType : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so rows that already exist take the default value 0 when
            // the column is added.
            migrationBuilder.AddColumn<int>(
                name: "ErrorCorrectionType",
                table: "UserMastersKeys",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any values stored in it, so they are lost after a
            // rollback.
            migrationBuilder.DropColumn(
                name: "ErrorCorrectionType",
                table: "UserMastersKeys");
        }
    }
}
