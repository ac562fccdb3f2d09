/*
 * An Entity Framework Core migration that renames two indexes on Inventory and adds four nullable
 * columns: two strings on DispositionAuthorization, and a string and a date on Disposition. Down
 * reverses every step of Up, restoring the old index names and dropping the added columns.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230208134158_DispositionAuthorizationSecondaryAction")]
    public partial class DispositionAuthorizationSecondaryAction : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Only the index name changes; the indexed columns stay as they are.
            migrationBuilder.RenameIndex(
                name: "IX_Inventory_OptionAssembler",
                table: "Inventory",
                newName: "IDX_OptionAssembler");

            migrationBuilder.RenameIndex(
                name: "IX_Inventory_InvoiceNo",
                table: "Inventory",
                newName: "IDX_InvoiceNo");

            // The column is nullable, so existing rows get NULL and no default value is needed;
            // stored text is capped at 20 characters.
            migrationBuilder.AddColumn<string>(
                name: "SecondaryAction",
                table: "DispositionAuthorization",
                type: "nvarchar(20)",
                maxLength: 20,
                nullable: true);

            // This status is capped at 10 characters, shorter than the 20 allowed for the action
            // itself.
            migrationBuilder.AddColumn<string>(
                name: "SecondaryActionStatus",
                table: "DispositionAuthorization",
                type: "nvarchar(10)",
                maxLength: 10,
                nullable: true);

            // This column and the next one go on the Disposition table, not on
            // DispositionAuthorization like the two above.
            migrationBuilder.AddColumn<string>(
                name: "SecondaryActionBy",
                table: "Disposition",
                type: "nvarchar(20)",
                maxLength: 20,
                nullable: true);

            // Nullable, so rows that existed before this migration have no date.
            migrationBuilder.AddColumn<DateTime>(
                name: "SecondaryActionDate",
                table: "Disposition",
                type: "datetime2",
                maxLength: 20,
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Renames each index back to the name it had before Up ran.
            migrationBuilder.RenameIndex(
                name: "IDX_OptionAssembler",
                table: "Inventory",
                newName: "IX_Inventory_OptionAssembler");

            migrationBuilder.RenameIndex(
                name: "IDX_InvoiceNo",
                table: "Inventory",
                newName: "IX_Inventory_InvoiceNo");

            // Dropping a column discards its stored values, so running Down and then Up again
            // leaves all four columns empty.
            migrationBuilder.DropColumn(
                name: "SecondaryAction",
                table: "DispositionAuthorization");

            migrationBuilder.DropColumn(
                name: "SecondaryActionStatus",
                table: "DispositionAuthorization");

            migrationBuilder.DropColumn(
                name: "SecondaryActionBy",
                table: "Disposition");

            migrationBuilder.DropColumn(
                name: "SecondaryActionDate",
                table: "Disposition");
        }
    }
}
