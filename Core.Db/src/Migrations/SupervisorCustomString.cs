/*
 * Seeds four custom string names with English default text through raw SQL, then gives every
 * language template a value row for each name that has no values yet. The staged rows feed the
 * name insert, and the value insert then reads those names.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(TrackerContext))]
    [Microsoft.EntityFrameworkCore.Migrations.Migration("20220911134603_SupervisorCustomString")]
    public partial class SupervisorCustomString : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The right join keeps every staged row, and the null Id filter drops names that
            // already exist, so a rerun adds no duplicate names. Each name with no value row at
            // all gets one row per template, holding its DefaultValue.
            migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'GENERAL.USER_GROUP_SUPERVISOR', 'Supervisor'

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'USERS.SET_SUPERVISIOR', 'Set Supervisors'

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'ORGS.SETTINGS.ENABLE_USER_SUPERVISOR', 'Enable User Supervisors'

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'ORGS.SETTINGS.ALLOW_USER_SUPERVISOR', 'Allow Adding User Supervisors'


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
			", false);
        }

        /// <summary>
        /// Left empty, so reverting this migration keeps the seeded rows.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }
    }
}
