/*
 * Sets the display text for one custom string key, both its default and every stored value for
 * that key, as an Entity Framework Core migration on the tracker database; Down is empty, so
 * rolling back leaves the new text in place.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations {
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230714063349_UpdateGlobalSearchNoResult")]
    public partial class UpdateGlobalSearchNoResult : Migration {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder) {
            // The second UPDATE finds the key's Id by subquery, so if no name matches, the
            // subquery yields NULL and no value rows change; any existing per-row text for that
            // key is overwritten.
            migrationBuilder.Sql(@"
                DECLARE @stringName  nvarchar(255) = 'Search.GlobalSearch.NoResult';
                DECLARE @stringValue nvarchar(max) = 'No Cases Found';

                UPDATE CustomStringNames
                   SET DefaultValue = @stringValue
                 WHERE [Name] = @stringName;

                UPDATE CustomStringValues
                   SET [Value] = @stringValue
                 WHERE CustomStringNameId = (SELECT n.Id FROM CustomStringNames n WHERE n.[Name] = @stringName);
			");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder) {
        }
    }
}
