/*
 * Adds two task case review custom strings to the database as a migration. Each name is stored
 * with its default text, and each name is then given a value row in every language template.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    
    [DbContext(typeof(TrackerContext))]
    [Migration("20210916205328_CustomStrAddTaskCaseReviewAndNote")]
    public partial class CustomStrAddTaskCaseReviewAndNote : Migration {
        protected override void Up(MigrationBuilder migrationBuilder) {
            // The right join with n.Id null inserts only names not yet in CustomStringNames. The
            // second insert crosses every name that has no value rows, old or new, with every
            // LanguageTemplates row. For example, two new names and three templates give six rows.
            migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'TASK_CASE_REVIEW_DATE', 'Case Review Date'
				INSERT INTO @stringsToAdd(csname, csvalue)				
				SELECT  'TASK_CASE_REVIEW_NOTE', 'Case Review Note'

				Select * from @stringsToAdd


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
        /// Rolling back runs no SQL, so the inserted rows stay in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder) {
        }
    }
}
