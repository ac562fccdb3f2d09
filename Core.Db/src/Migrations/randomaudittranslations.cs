/*
 * Seeds six localization strings for audit screens as an EF Core migration, adding each missing
 * name with its default text and then giving value rows, one per language template, to every name
 * that has none.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    
	[DbContext(typeof(TrackerContext))]
	[Migration("20210810134358_random-audit-translations")]
	public partial class randomaudittranslations : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// Each right join keeps only rows whose left side is null, so reruns add nothing
			// twice. The second insert covers any name lacking values, not only these six. Passing
			// false keeps the SQL inside the migration transaction.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'RND_AUDIT.CONFIRMED_NOT_IN_LOCATION', 'Confirmed Not In Location'
					union all
				SELECT  'RND_AUDIT.CHECKEDOUT_DISPOSED_HEADING', 'Checked Out and Disposed Items'
					union all

				SELECT  'RND_AUDIT.CHECKED_IN_HEADING', 'Checked In Items'
					union all

				SELECT  'RND_AUDIT.NO_DISCREPANCIES_HEADING', 'No Discrepancies Found!'
					union all
				
				SELECT 'CHECKED.IN_LABEL', 'Checked In'
					union all
				SELECT 'RND_AUDIT.TOTAL_ITEMS_OFFICE', 'Total Items In Office'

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
		/// Rolling back removes none of the seeded rows.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{
		}
	}
}
