/*
 * Adds a translation for the error shown when an item search transaction exceeds its item limit,
 * by calling a database stored procedure; rolling back does nothing.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(Core.Db.TrackerContext))]
    [Migration("20230619165351_add-tx-by-query-max-exceeded-translation")]
    public partial class addtxbyquerymaxexceededtranslation : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The translation key and its text are passed as two positional arguments to
            // AddTranslation.
            migrationBuilder.Sql(@"
                EXEC AddTranslation 'TRANSACTION.BY.QUERY.MAX_EXCEEDED', 'Cannot perform an Item Search Transaction on more than 100,000 items'
            ");
        }

        /// <summary>
        /// Empty, so reverting this migration leaves in place whatever AddTranslation wrote.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
