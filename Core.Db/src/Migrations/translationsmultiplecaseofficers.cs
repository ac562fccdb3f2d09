/*
 * Adds three case-officer labels as custom string names unless already present, then gives every
 * name lacking any stored value one value per language template, copied from its default text.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20211028133041_translations-multiple-case-officers")]
	public partial class translationsmultiplecaseofficers : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The right joins keep only rows with no match, so existing names are not duplicated;
			// a name with a value in any template gets no new values.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'CASE_OFFICERS', 'Case Officer(s)'
					union all
				SELECT 'CASE.CASE_OFFICERS_TOOLTIP', 'Enter users'
					union all
				SELECT 'ITEMS.PRIMARY_CASE_OFFICERS', 'Case Officer(s)'
				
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
