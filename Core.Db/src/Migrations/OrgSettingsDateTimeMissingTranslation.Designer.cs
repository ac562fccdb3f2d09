using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220707192958_OrgSettingsDateTimeMissingTranslation")]
    public partial class OrgSettingsDateTimeMissingTranslation : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.Sql(@"
                DECLARE @stringsToAdd TABLE
                (
                    csname nvarchar(255),
                    csvalue nvarchar(max)
                )
                INSERT INTO @stringsToAdd(csname, csvalue)
                SELECT 'ORGS.SETTINGS.DATE_TIME_FORMAT_SETTINGS.SUCCESS_MESSAGE', 'Organization Date and Time Settings updated successfully.'
                UNION ALL
                SELECT 'ORGS.SETTINGS.MASS_UPDATE_OFFICE_DATE_TIME_SETTINGS.CONFIRMATION', 'Are you sure you want to apply selected DateTimeFormat as an individual setting to all active Offices in the Organization?'
                UNION ALL
                SELECT 'ORGS.SETTINGS.MASS_UPDATE_OFFICE_AND_USER_DATE_TIME_SETTINGS.CONFIRMATION', 'Are you sure you want to apply selected DateTimeFormat as an individual setting to all active Offices and Users in the Organization?'
                UNION ALL
                SELECT 'OFFICE.MASS_UPDATE_USERS_DATE_TIME_SETTINGS.CONFIRMATION', 'Are you sure you want to apply selected DateTimeFormat as an individual setting to all Users in the Office?'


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

        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
