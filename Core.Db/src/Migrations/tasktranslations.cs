/*
 * Seeds two task error messages into the localizable string tables using raw SQL, so that they and
 * any other string without a value get a value for each language template.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210512123017_task-translations")]
    public partial class tasktranslations : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The doubled braces in the interpolated string emit literal {0} placeholders. The
            // right join with the null check inserts only names not already present. The second
            // insert covers every name with no value at all, adding one row per template; for
            // example, 2 new names and 3 templates give 6 rows.
            migrationBuilder.Sql($@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'TASK.USER_NOT_FOUND', 'User with Id {{0}} not found'
					union all
				SELECT  'TASK.USERGROUP_NOT_FOUND', 'User group with Id {{0}} not found'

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
			"
            );
        }

        /// <summary>
        /// Reverting this migration deletes no rows.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
