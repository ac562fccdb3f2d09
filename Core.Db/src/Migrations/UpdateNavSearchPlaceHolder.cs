/*
 * EF Core migration that sets the NAV.SEARCH custom string's default text and overwrites every
 * stored value for that string with the same label.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations {
    [DbContext(typeof(TrackerContext))]
    [Migration("20230703064313_UpdateNavSearchPlaceHolder")]
    public partial class UpdateNavSearchPlaceHolder : Migration {
        protected override void Up(MigrationBuilder migrationBuilder) {
            // Values are matched through the name's Id; if no NAV.SEARCH name exists, the subquery
            // yields NULL and neither UPDATE changes rows.
            migrationBuilder.Sql(@"
                DECLARE @stringName  nvarchar(255) = 'NAV.SEARCH';
                DECLARE @stringValue nvarchar(max) = 'Case Search / Global Search';

                UPDATE CustomStringNames
                   SET DefaultValue = @stringValue
                 WHERE [Name] = @stringName;

                UPDATE CustomStringValues
                   SET [Value] = @stringValue
                 WHERE CustomStringNameId = (SELECT n.Id FROM CustomStringNames n WHERE n.[Name] = @stringName);
			");
        }

        /// <summary>
        /// Rolling back runs no SQL, so the new text stays in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder) {
        }
    }
}
