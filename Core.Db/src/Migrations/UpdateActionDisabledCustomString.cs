/*
 * Entity Framework Core migration that sets one custom string's default text, and every value
 * stored under that name, to the same message using T-SQL.
 */
#nullable disable

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230717070731_UpdateActionDisabledCustomString")]
    public partial class UpdateActionDisabledCustomString : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Customized values are overwritten too; if no name row matches, the subquery yields
            // NULL and neither update changes anything.
            migrationBuilder.Sql(@"
                DECLARE @stringName  nvarchar(255) = 'TASK.ESCALATED.ACTION.DISABLED';
                DECLARE @stringValue nvarchar(max) = 'The action is disabled for escalated tasks.';

                UPDATE CustomStringNames
                   SET DefaultValue = @stringValue
                 WHERE [Name] = @stringName;

                UPDATE CustomStringValues
                   SET [Value] = @stringValue
                 WHERE CustomStringNameId = (SELECT n.Id FROM CustomStringNames n WHERE n.[Name] = @stringName);
			");
        }

        /// <summary>
        /// Empty, so rolling back keeps the new text.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
