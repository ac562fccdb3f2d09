/*
 * EF Core migration that, when applied, adds three search-screen translation entries by calling
 * the AddTranslation stored procedure once per key; rolling it back changes nothing.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230809200027_SearchRegardlessLocation")]
    public partial class SearchRegardlessLocation : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Doubled single quotes escape apostrophes inside the T-SQL string literals, and the
            // SQL Server provider splits the script at each GO line into separate batches.
            migrationBuilder.Sql(@"		    
                EXEC AddTranslation 'SEARCH.SEARCH_REGARDLESS_OFFICE', 'Search regardless of Item''s current office'
                GO
                EXEC AddTranslation 'SEARCH.SEARCH_REGARDLESS_OFFICE.PLACEHOLDER', 'Field is disabled for use'
                GO
                EXEC AddTranslation 'SEARCH.SEARCH_REGARDLESS_OFFICE.TOOLTIP', 'Field is disabled due to the checkbox selected in section ''Search in external items'''
                GO
			");
        }

        /// <summary>
        /// Left empty, so reverting keeps the three translations in the database.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            
        }
    }
}
