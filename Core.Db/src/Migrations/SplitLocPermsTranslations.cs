/*
 * EF Core migration that registers two translation strings, the title and body of a location
 * permission error, by calling the AddTranslation stored procedure through raw SQL. Down is empty,
 * so rolling back keeps both entries.
 */
#nullable disable

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Core.Db;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230718215033_SplitLocPermsTranslations")]
    public partial class SplitLocPermsTranslations : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The doubled quote in parent item''s escapes an apostrophe inside the T-SQL string
            // literal. Each GO line separates the two EXEC calls into their own batches.
            migrationBuilder.Sql(@"		    
                EXEC AddTranslation 'ITEM.SPLIT_LOCATION_PERMS.TITLE', 'Location permission error'
                GO
                EXEC AddTranslation 'ITEM.SPLIT_LOCATION_PERMS.BODY', 'You do not have access to the parent item''s location.'
                GO
			");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }
    }
}
