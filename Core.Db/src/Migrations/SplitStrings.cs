/*
 * Registers four translation keys with their English texts by running raw SQL that calls the
 * AddTranslation stored procedure once per key, for item-split permission messages and parent item
 * description labels. Down makes no changes, so rolling back leaves these rows in place.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230707190251_SplitStrings")]
    public partial class SplitStrings : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Doubled single quotes escape an apostrophe inside a T-SQL string literal, and each
            // GO line ends one batch.
            migrationBuilder.Sql(@"
                EXEC AddTranslation 'ITEM.SPLIT_PERMS.TITLE', 'You cannot split this item as you are missing the ''Item Update'' permission'
                GO
                EXEC AddTranslation 'ITEM.SPLIT_PERMS.BODY', 'It is required here because of the item split configuration that is in place for automatically updating the parent item.'
                GO
                EXEC AddTranslation 'PARENT_ITEM_DESCRIPTION', 'Parent Item Description'
                GO
                EXEC AddTranslation 'PARENT_ITEM_DESC_PLACEHOLDER', 'Enter Parent Item Description'
                GO
			");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
