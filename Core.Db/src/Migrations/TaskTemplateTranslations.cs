/*
 * Adds three localized UI strings by raw SQL: names not yet present get their English default,
 * then each name with no value row gets that default in every language template.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230131152317_TaskTemplateTranslations")]
    public partial class TaskTemplateTranslations : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each right join with a null check keeps only unmatched rows, so reruns add no
            // duplicate names; a name with a value in any template gets no new values.
            migrationBuilder.Sql(@"
            DECLARE @stringsToAdd TABLE(csname nvarchar(255), csvalue nvarchar(max))
                INSERT INTO @stringsToAdd(csname, csvalue)
                    SELECT 'TASK_SUB_TYPE.NOT.FOUND', 'Task Sub type not found for {0}'
						UNION ALL
					SELECT 'TASK_ALL_TYPE.LABEL', 'All Task Types'
						UNION ALL
					SELECT 'TASK_ALL_SUB_TYPE.LABEL', 'All Task Sub Types'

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
        /// Rolling back leaves the added names and values in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }
    }
}
