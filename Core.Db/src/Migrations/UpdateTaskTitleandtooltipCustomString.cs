/*
 * Entity Framework Core migration that replaces the text of two custom strings, the task search
 * placeholder and its tooltip, setting both the default and every stored value for each name; Down
 * is empty, so reverting leaves the new text in place.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20230125111600_UpdateTaskTitleandtooltipCustomString")]
	public partial class UpdateTaskTitleandtooltipCustomString : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// If no row has this name, the subquery yields NULL and neither update changes
			// anything.
			migrationBuilder.Sql(@"
			    				DECLARE @stringName  nvarchar(255) = 'TASKS.SEARCH_PLACEHOLDER';
                DECLARE @stringValue nvarchar(max) = 'Search: Task #, Assigned User / User Group or Creator';

                UPDATE CustomStringNames
                   SET DefaultValue = @stringValue
                 WHERE Name = @stringName;

                UPDATE CustomStringValues
                   SET Value = @stringValue
                 WHERE CustomStringNameId = (SELECT n.Id FROM CustomStringNames n WHERE n.Name = @stringName);
			");

			// This runs as its own Sql call, so the same variable names can be declared again.
			migrationBuilder.Sql(@"
			    				DECLARE @stringName  nvarchar(255) = 'TASKS.SEARCH_TOOLTIP';
                DECLARE @stringValue nvarchar(max) = 'Search for tasks by Task #, Assigned User / User Group or Creator (Email, First Name or Last Name)';

                UPDATE CustomStringNames
                   SET DefaultValue = @stringValue
                 WHERE Name = @stringName;

                UPDATE CustomStringValues
                   SET Value = @stringValue
                 WHERE CustomStringNameId = (SELECT n.Id FROM CustomStringNames n WHERE n.Name = @stringName);
			");
		}

		protected override void Down(MigrationBuilder migrationBuilder)
		{
		}
	}
}
