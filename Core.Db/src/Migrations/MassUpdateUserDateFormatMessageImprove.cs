/*
 * Rewrites one localized success message in the database: it finds the string name's Id, replaces
 * its default text, and replaces stored values only where they still equal the old text, so edited
 * values stay.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220822173922_MassUpdateUserDateFormatMessageImprove")]
    public partial class MassUpdateUserDateFormatMessageImprove : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            var Lang = "ORGS.SETTINGS.MASS_UPDATE_USER_SETTINGS.SUCCESS_MESSAGE";
            var OldTranslation = "{0} Users were successfully updated with the selected Date Time Format.";
            var NewTranslation = "{0} Users were successfully updated with the selected Date Time Format. Changes will be applied for Users on the nex log in";
            // The texts hold no single quotes, so each stays a whole SQL literal; if no name
            // matches, @id stays null and both updates change no rows.
            string sql = $@"
                declare @id bigInt;
                select @id = Id from CustomStringNames where Name = '{Lang}';

                update CustomStringNames set DefaultValue = '{NewTranslation}' where Id=@id;
                update CustomStringValues set Value='{NewTranslation}' where CustomStringNameId=@id and Value='{OldTranslation}';
            ";
            migrationBuilder.Sql(sql);
        }

        /// <summary>
        /// Left empty, so rolling back keeps the new text.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }
    }
}
