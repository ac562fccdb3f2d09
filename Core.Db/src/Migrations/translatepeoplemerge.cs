/*
 * An Entity Framework migration that seeds display strings for the people-merge screens, first
 * adding each missing name with its default text, then giving every name that still has no values
 * one value per language template.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20211215103551_translate-people-merge")]
	public partial class translatepeoplemerge : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The right join with a null Id keeps only names not yet in CustomStringNames. The
			// comma join with LanguageTemplates is a cross join, so six new names and three
			// templates give 18 value rows, each set to its name's default.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'NAV.MERGED_PEOPLE', 'People Merge Jobs'
					union all
				SELECT 'PEOPLE_MERGE.START_DATE', 'Start Date'
					union all
				SELECT 'PEOPLE_MERGE.COMPLETE_DATE', 'Complete Date'
					union all
				SELECT 'PEOPLE_MERGE.STATUS', 'Status'
					union all
				SELECT 'PEOPLE_MERGE.PERCENT_COMPLETE', 'Percent Complete'
					union all
				SELECT 'PEOPLE_MERGE.DESTINATION_PERSON', 'Destination Person'
				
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
		/// Rolling back leaves the inserted names and values in place.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{
		}
	}

}
