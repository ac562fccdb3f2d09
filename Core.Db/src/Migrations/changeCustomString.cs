/*
 * Database migration that renames the stored "Total Items In Report" text to "Total Items In
 * Office" through raw SQL.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace  Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210525170217_changeCustomString")]
    public partial class changeCustomString : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The first UPDATE sets the default for the matching name, where each underscore in
            // the LIKE pattern matches any single character. The second rewrites every value equal
            // to the old text, whatever name it belongs to.
            migrationBuilder.Sql(@"
                UPDATE 
                    CustomStringNames   
                SET 
                    DefaultValue = 'Total Items In Office' 
                WHERE 
                    [Name] LIKE 'RND_AUDIT.TOTAL_ITEMS'

                UPDATE 
                    CustomStringValues 
                SET 
                    [Value] = 'Total Items In Office'
                WHERE 
                    [Value] LIKE 'Total Items In Report'
            ");
        }

        /// <summary>
        /// Rolling back changes no data.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
