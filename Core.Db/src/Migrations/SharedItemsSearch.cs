/*
 * An EF Core migration that registers six UI translation keys for searching shared items and adds
 * a non-nullable boolean flag to saved searches. Up runs each stored-procedure call as its own SQL
 * operation, then adds the column. Down drops only the column and issues no SQL to remove the
 * translations.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230405170439_SharedItemsSearch")]
    public partial class SharedItemsSearch : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each call passes a translation key and its English text to the AddTranslation stored
            // procedure.
            migrationBuilder.Sql(@"
                EXEC AddTranslation 'TOOLTIP.SHARED_ITEMS.SEARCH.CLICK_HERE_TO_SEARCH_IN_SHARED_ITEMS', 'Click here to enable search in shared Items.'
            ");
            migrationBuilder.Sql(@"
                EXEC AddTranslation 'SEARCH.ITEM_SHARING_ORGANIZATIONS', 'Item Sharing Organizations'
            ");
            migrationBuilder.Sql(@"
                EXEC AddTranslation 'SEARCH.ITEM_SHARING_WITH_ORGANIZATIONS', 'Items shared with Organizations'
            ");
            migrationBuilder.Sql(@"
                EXEC AddTranslation 'SEARCH.ITEM_SHARING_FROM_ORGANIZATIONS', 'Items shared from Organizations'
            ");
            migrationBuilder.Sql(@"
                EXEC AddTranslation 'SEARCH.SEARCH_IN_SHARED_ITEMS', 'Search in shared Items'
            ");
            migrationBuilder.Sql(@"
                EXEC AddTranslation 'SEARCH.INCLUDE_ITEM_SHARING_ORGANIZATIONS', 'Include Organizations to search shared items'
            ");
            // The false default lets the column be added as NOT NULL when SavedSearches already
            // holds rows, and those rows read as false.
            migrationBuilder.AddColumn<bool>(
                name: "IsSharedItemsSearch",
                table: "SavedSearches",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any flag values saved since Up ran.
            migrationBuilder.DropColumn(
                name: "IsSharedItemsSearch",
                table: "SavedSearches");
        }
    }
}
