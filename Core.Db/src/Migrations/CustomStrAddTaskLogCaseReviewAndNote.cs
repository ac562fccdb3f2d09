/*
 * Adds two log message templates, for changes to a case review date and note, as custom strings by
 * running one raw SQL batch when the migration is applied, each with placeholders for the old and
 * new value.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210917206468_CustomStrAddTaskLogCaseReviewAndNote")]
    public partial class CustomStrAddTaskLogCaseReviewAndNote : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The null-Id right joins skip names already stored, so a rerun adds no duplicates;
            // then every name with no stored value gets one row per language template holding its
            // default. Passing false keeps the batch inside the migration transaction.
            migrationBuilder.Sql(@"
				 DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'TASK.LOG.CASE.REVIEW.DATE', 'Case Review Date was changed from ""{0}"" to ""{1}""'
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'TASK.LOG.CASE.REVIEW.NOTE', 'Case Review Note was changed from ""{0}"" to ""{1}""'

				Select* from @stringsToAdd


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
        /// Reverting runs no SQL, so the added rows remain.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
