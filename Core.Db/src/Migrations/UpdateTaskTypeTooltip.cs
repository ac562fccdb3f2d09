/*
 * An Entity Framework Core migration whose Up step runs raw SQL to set new text for one custom
 * string name and its stored values; Down is empty, so rolling back keeps the new text.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230419210529_UpdateTaskTypeTooltip")]
    public partial class UpdateTaskTypeTooltip : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The name's default text is replaced first, then every CustomStringValues row linked
            // to that name's Id is overwritten with the same text; if no name matches, both
            // updates change zero rows.
            migrationBuilder.Sql(@"
			    DECLARE @stringName  nvarchar(255) = 'TASK.TOOLTIP.CREATOR.CAN.EDIT';
                DECLARE @stringValue nvarchar(max) = 'Can be edited only by the Task creator or an Org Admin';

                UPDATE CustomStringNames
                   SET DefaultValue = @stringValue
                 WHERE Name = @stringName;

                UPDATE CustomStringValues
                   SET Value = @stringValue
                 WHERE CustomStringNameId = (SELECT n.Id FROM CustomStringNames n WHERE n.Name = @stringName);
			");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
