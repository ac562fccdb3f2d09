/*
 * Creates non-unique indexes on the ItemId column of the DisposalItems and CheckOutItems tables
 * when applied, and drops them on rollback, so rows can be looked up by item through an index.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;


#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210924154421_add-transaction-indices")]
    public partial class addtransactionindices : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // These index names must match the names given to DropIndex in Down, or rollback
            // cannot find them.
            migrationBuilder.CreateIndex(
                name: "IX_Disposal_ItemIds",
                table: "DisposalItems",
                column: "ItemId");

            migrationBuilder.CreateIndex(
                name: "IX_Checkout_ItemIds",
                table: "CheckOutItems",
                column: "ItemId");
        }

        /// <summary>
        /// Reverses Up by dropping both indexes by name, restoring the earlier schema.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_Disposal_ItemIds",
                table: "DisposalItems");

            migrationBuilder.DropIndex(
                name: "IX_Checkout_ItemIds",
                table: "CheckOutItems");
        }
    }
}
