/*
 * Applying this EF Core migration calls the AddTranslation stored procedure with the task template
 * delete tooltip key and its text, while rolling it back does nothing.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230510131811_delete-template-tooltip-translation")]
    public partial class deletetemplatetooltiptranslation : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.Sql(@"
                EXEC AddTranslation 'TASK_TEMPLATE.DELETE_TOOLTIP', 'Other Task Type template cannot be deleted.'
            ");
        }

        /// <summary>
        /// Down is empty, so reverting leaves whatever AddTranslation wrote in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }

    }
}
