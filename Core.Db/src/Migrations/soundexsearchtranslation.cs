/*
 * Entity Framework Core migration whose Up runs one raw SQL call adding a "sounds like"
 * translation for a search-criterion key; Down is empty.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230530131820_soundex-search-translation")]
    public partial class soundexsearchtranslation : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Fails unless a stored procedure named AddTranslation exists in the target database.
            migrationBuilder.Sql(@"
                EXEC AddTranslation 'TP_SEARCH.SEARCH_CRITERIA.SOUNDS_LIKE', 'sounds like'
            ");
        }

        /// <summary>
        /// Reverting this migration leaves whatever AddTranslation added in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
