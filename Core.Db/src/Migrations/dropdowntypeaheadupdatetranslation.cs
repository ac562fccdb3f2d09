/*
 * Entity Framework Core migration that sets one custom string's default text and overwrites every
 * stored value tied to that string name with the same text, using one SQL batch.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210826121004_dropdown-typeahead-update-translation")]
    public partial class dropdowntypeaheadupdatetranslation : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // If no name row matches, the subquery yields NULL, so the second update changes
            // nothing.
            migrationBuilder.Sql(@"
                DECLARE @stringName  nvarchar(255) = 'FORM_OPTIONS.TYPEAHEAD_PLACEHOLDER';
                DECLARE @stringValue nvarchar(max) = 'Start typing to see available options...';

                UPDATE CustomStringNames
                   SET DefaultValue = @stringValue
                 WHERE Name = @stringName;

                UPDATE CustomStringValues
                   SET Value = @stringValue
                 WHERE CustomStringNameId = (SELECT n.Id FROM CustomStringNames n WHERE n.Name = @stringName);
			");
        }

        /// <summary>
        /// Left empty, so rolling back keeps the new text.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
