/*
 * Adds a DispositionAuthorizationActionItems table that links each row to one action and one
 * secondary action. Up builds the table, its keys and two indexes; Down drops the whole table,
 * discarding its rows.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230213054725_DispositionAUthorizationActionItem")]
    public partial class DispositionAUthorizationActionItem : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Id is a SQL Server identity that starts at 1 and steps by 1, so the first inserted
            // row gets 1 and the next gets 2. ParentId may be null and has no foreign key here, so
            // the database does not check its values.
            migrationBuilder.CreateTable(
                name: "DispositionAuthorizationActionItems",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    DispositionAuthorizationActionId = table.Column<long>(type: "bigint", nullable: false),
                    DispositionAuthorizationSecondaryActionId = table.Column<long>(type: "bigint", nullable: false),
                    ParentId = table.Column<long>(type: "bigint", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DispositionAuthorizationActionItems", x => x.Id);
                    // Cascade means deleting a row in DispositionAuthorizationActions also deletes
                    // every item that points to it.
                    table.ForeignKey(
                        name: "FK_DispositionAuthorizationActionItems_DispositionAuthorizationActions_DispositionAuthorizationActionId",
                        column: x => x.DispositionAuthorizationActionId,
                        principalTable: "DispositionAuthorizationActions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // NoAction means SQL Server rejects deleting a secondary action while any item
                    // still refers to it.
                    table.ForeignKey(
                        name: "FK_DispositionAuthorizationActionItems_DispositionAuthorizationSecondaryActions_DispositionAuthorizationSecondaryActionId",
                        column: x => x.DispositionAuthorizationSecondaryActionId,
                        principalTable: "DispositionAuthorizationSecondaryActions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.NoAction);
                });

            // The indexes on both foreign key columns speed up finding items by action or by
            // secondary action, including the lookups that cascading deletes need.
            migrationBuilder.CreateIndex(
                name: "IX_DispositionAuthorizationActionItems_DispositionAuthorizationActionId",
                table: "DispositionAuthorizationActionItems",
                column: "DispositionAuthorizationActionId");

            migrationBuilder.CreateIndex(
                name: "IX_DispositionAuthorizationActionItems_DispositionAuthorizationSecondaryActionId",
                table: "DispositionAuthorizationActionItems",
                column: "DispositionAuthorizationSecondaryActionId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its keys and indexes, so no separate DropIndex calls
            // are needed.
            migrationBuilder.DropTable(
                name: "DispositionAuthorizationActionItems");
        }
    }
}
