/*
 * Migration that seeds one localized message: it adds the string name with its default text to
 * CustomStringNames, then gives string names their per-language value rows.
 */
#nullable disable
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20230208180531_case-mass-download-translations")]
	public partial class casemassdownloadtranslations : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The name insert skips names already present, so a rerun adds no duplicate; the value
			// insert pairs every string name lacking any value row with each LanguageTemplates
			// row, using DefaultValue as the text.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'CASE_MASS_DOWNLOAD_MAX', 'To mass download media, there must be between 1 and 999 files'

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
		/// Rolling back deletes none of the inserted rows.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{

		}
	}
}
