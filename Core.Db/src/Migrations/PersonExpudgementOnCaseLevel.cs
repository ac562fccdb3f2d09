/*
 * Schema migration that adds a nullable expunge link to case-person rows and seeds three display
 * strings with their per-language values. Up adds the column, then runs raw SQL to seed the
 * strings; Down only drops the column.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
	/// <inheritdoc />
	[DbContext(typeof(TrackerContext))]
	[Migration("20230515130330_PersonExpudgementOnCaseLevel")]
	public partial class PersonExpudgementOnCaseLevel : Migration
	{
		/// <inheritdoc />
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// Nullable, so existing CasePersons rows get NULL and need no backfill.
			migrationBuilder.AddColumn<long>(
				name: "ExpungedForPersonId",
				table: "CasePersons",
				type: "bigint",
				nullable: true);

			// The first insert skips names already in CustomStringNames. The second covers every
			// name with no value row at all, including older ones, and gives it one row per
			// language template with the default text.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'PEOPLE.EXPUNGE.FROM_CASE', 'Expunge From Case'
				 UNION ALL
				SELECT 'PEOPLE.EXPUNGE.FROM_CASE.WARNING', 'The Person associated with {{personName}} will be removed from this Case, an expunged record will be created'
				 UNION ALL
				SELECT 'PEOPLE.EXPUNGE.FROM_SYSTEM.WARNING', 'This will completely expunge the Person from the system'
                
                INSERT INTO CustomStringNames(Name, DefaultValue)
				SELECT s.csname, s.csvalue
			      FROM CustomStringNames n
			     RIGHT JOIN @stringsToAdd s
					ON n.Name = s.csname
			     WHERE n.Id IS NULL
				INSERT INTO CustomStringValues(CustomStringNameId, Value, LanguageTemplateId)
				SELECT n.Id, n.DefaultValue, t.Id
				  FROM CustomStringValues v
				 RIGHT JOIN CustomStringNames n
					ON v.CustomStringNameId = n.Id,
					   LanguageTemplates t
				 WHERE v.Id IS NULL
			");

		}

		/// <inheritdoc />
		protected override void Down(MigrationBuilder migrationBuilder)
		{
			// The strings seeded in Up are left in place.
			migrationBuilder.DropColumn(
				name: "ExpungedForPersonId",
				table: "CasePersons");
		}
	}
}
