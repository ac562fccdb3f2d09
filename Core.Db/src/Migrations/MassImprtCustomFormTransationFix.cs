/*
 * Entity Framework Core migration that uses raw SQL to replace text with a repeated word, in one
 * custom string's default and in its saved values.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220607190303_MassImprtCustomFormTransationFix")]
    public partial class MassImprtCustomFormTransationFix : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Only saved values still holding the exact old text are replaced, so edited values
            // stay. If no name matches, @id stays null and nothing changes.
            migrationBuilder.Sql(
                "\r\n                declare @id int;\r\n                select top 1 @id=id from CustomStringNames where Name = 'CUSTOM_FORM.UNSAVED_MASS_IMPORT';\r\n                update CustomStringNames  set DefaultValue = 'All unsaved changes will be lost.' where id = @id\r\n                update CustomStringValues set Value        = 'All unsaved changes will be lost.' where CustomStringNameId = @id and Value = 'All unsaved changes changes will be lost.'\r\n            ");
        }


        /// <summary>
        /// Rolling back leaves the new text in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder) { }
    }
}
