/*
 * Migration that extends the date and time format settings from organizations to offices. Up
 * renames the organization overwrite flag and adds format and flag columns to both tables. It then
 * copies data: the organization's new office-overwrite flag takes the old flag's value, and each
 * office takes its organization's format settings. Finally it seeds the localized string names and
 * per-template values. Down drops the added columns and restores the old column name.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220415135735_OfficeDateTimeFormat")]
    public partial class OfficeDateTimeFormat : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Renaming keeps the existing flag values. The update before the office copy reads
            // them back under the new name, so this must run before it.
            migrationBuilder.RenameColumn(
                name: "DateTimeOverwriteAll",
                table: "Organizations",
                newName: "DateTimeOverwriteUsers");

            // Organizations needs only DateFormat here, because the office copy below already
            // reads an existing Org.DateTimeFormat column.
            migrationBuilder.AddColumn<string>(
                name: "DateFormat",
                table: "Organizations",
                type: "nvarchar(max)",
                nullable: true);

            // New bit columns are non-nullable with default false, so every existing row has a
            // value before the copy statements run.
            migrationBuilder.AddColumn<bool>(
                name: "DateTimeOverwriteOffices",
                table: "Organizations",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "UseDateFormatOnly",
                table: "Organizations",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<string>(
               name: "DateFormat",
               table: "Offices",
               type: "nvarchar(max)",
               nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "DateTimeFormat",
                table: "Offices",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "DateTimeOverwriteUsers",
                table: "Offices",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "UseDateFormatOnly",
                table: "Offices",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // Runs after the rename and AddColumn calls. Each organization's new office-overwrite
            // flag starts equal to its former overwrite-all value, so a row that had 1 gets 1 in
            // both columns.
            migrationBuilder.Sql(@"update Organizations set DateTimeOverwriteOffices = DateTimeOverwriteUsers;");

            // The UPDATE runs through EXEC, so its column names are resolved only when it
            // executes, after the new Offices columns exist. The inner join changes only offices
            // whose OrganizationId matches an organization; an office with OrganizationId 5 takes
            // organization 5's four values. Other offices keep null formats and false flags.
            migrationBuilder.Sql(@"
                EXEC ('UPDATE
                    Offices
                SET
                    DateFormat = Org.DateFormat,
	                DateTimeFormat = Org.DateTimeFormat,
	                UseDateFormatOnly = Org.UseDateFormatOnly,
	                DateTimeOverwriteUsers = Org.DateTimeOverwriteUsers
                FROM
                    Offices O
                INNER JOIN
                    Organizations Org
                ON 
                    O.OrganizationId = Org.Id;
                ')
                ");

            // The first INSERT adds only names with no matching CustomStringNames row, through the
            // right join and the n.Id null filter, so names that already exist are not duplicated.
            // The second pairs every name that has no values at all with every LanguageTemplates
            // row, using DefaultValue. For example, six new names and three templates give 18
            // value rows. Names that already have a value in any template get nothing.
            migrationBuilder.Sql(@"
                DECLARE @stringsToAdd TABLE
                (
                    csname nvarchar(255),
                    csvalue nvarchar(max)
                )
                INSERT INTO @stringsToAdd(csname, csvalue)
                SELECT 'OFFICES.EDIT.HEADING.DATE_TIME_SETTINGS', 'Office Default Date Time Format'
                UNION ALL
                SELECT 'OFFICES.ADD.HEADING.DATE_TIME_SETTINGS','Office Default Date Time Format'
                UNION All
                SELECT 'OFFICE.SETTINGS.OVERWRITE.ALL.EXISTING.USERS','Overwrite all existing users in office'
                UNION ALL
                SELECT 'ORG.SETTINGS.OVERWRITE.ALL.EXISTING.OFFICES','Overwrite all existing Offices'
                UNION ALL
                SELECT 'OFFICE.EDIT.UPDATE_DATE_FORMATS','Update Default Date Time Formats'
                UNION ALL
                SELECT 'ORGS.SETTINGS.MASS_UPDATE_OFFICE_SETTINGS.SUCCESS_MESSAGE','{0} Offices were successfully updated with the selected Date Time Format.'


                INSERT INTO CustomStringNames(Name, DefaultValue)
                    SELECT 
                        s.csname, s.csvalue
                    FROM 
                        CustomStringNames n	
                            right join @stringsToAdd s
                            ON n.Name = s.csname
                    WHERE n.Id is null;

                INSERT INTO CustomStringValues(CustomStringNameId, Value, LanguageTemplateId)
                    SELECT 
                        n.Id, n.DefaultValue, t.Id
                        FROM 
                        CustomStringValues v
                            right join CustomStringNames n
                            ON v.CustomStringNameId = n.Id,
                                LanguageTemplates t

                    WHERE v.Id is null;
                    ");
        }

        /// <summary>
        /// Drops all seven added columns first, then renames the organization flag back. Values
        /// copied into offices are lost, while the organization's original flag survives through
        /// the rename.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "DateFormat",
                table: "Organizations");

            migrationBuilder.DropColumn(
               name: "DateTimeOverwriteOffices",
               table: "Organizations");

            migrationBuilder.DropColumn(
                name: "UseDateFormatOnly",
                table: "Organizations");

            migrationBuilder.DropColumn(
             name: "DateFormat",
             table: "Offices");

            migrationBuilder.DropColumn(
                name: "DateTimeFormat",
                table: "Offices");

            migrationBuilder.DropColumn(
                name: "DateTimeOverwriteUsers",
                table: "Offices");

            migrationBuilder.DropColumn(
                name: "UseDateFormatOnly",
                table: "Offices");

            migrationBuilder.RenameColumn(
                name: "DateTimeOverwriteUsers",
                table: "Organizations",
                newName: "DateTimeOverwriteAll");
        }
    }
}
