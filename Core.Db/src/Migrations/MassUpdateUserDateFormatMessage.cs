/*
 * An EF Core migration that, in raw SQL, replaces the default text of one custom string name and
 * any stored values still equal to the old default.
 */
using Core.Db;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20220916175702_MassUpdateUserDateFormatMessage")]
public partial class MassUpdateUserDateFormatMessage : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The {0} placeholder stays literal, because this text is inserted into the SQL as a value
        // rather than used as a format string.
        var successMessage = "{0} Users were successfully updated with the selected Date Time Format. Changes will be applied for Users on the next log in";
        // The old default is read before the updates, so only values never customised are
        // overwritten. If no name matches, @id stays null and no rows change.
        migrationBuilder.Sql($@"
                declare @id bigInt, @defaultVal nvarchar(max), @name nvarchar(Max);
                set @name = 'ORGS.SETTINGS.MASS_UPDATE_USER_SETTINGS.SUCCESS_MESSAGE';
                select @id = Id, @defaultVal=DefaultValue from CustomStringNames where Name = @name;

                update CustomStringNames set DefaultValue = '{successMessage}' where Id=@id;
                update CustomStringValues set Value='{successMessage}' where CustomStringNameId=@id and Value=@defaultVal;
            ");
    }

    /// <summary>
    /// Rolling back leaves the new text in place.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
    }
}
