/*
 * Registers three global-search translation keys with their English texts by calling the
 * AddTranslation stored procedure, which must already exist in the database.
 */
using Core.Db;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230605072038_GlobalSearchCustomString")]
    public partial class GlobalSearchCustomString : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The GO lines split this script into separate batches, so each AddTranslation call
            // runs as its own batch.
            migrationBuilder.Sql(@"		    
                EXEC AddTranslation 'Search.GlobalSearch.Select_All', 'Select All' 
                GO
                EXEC AddTranslation 'Search.GlobalSearch.NoResult', 'No Result'
                GO
                EXEC AddTranslation 'Search.GlobalSearch.Title', 'Global Search'
                GO
			");

        }

        /// <summary>
        /// Rolling back leaves the three translations in the database.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            
        }
    }
}
