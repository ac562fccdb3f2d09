/*
 * Entity Framework Core migration that adds the export-limit custom string by running raw SQL: it
 * first inserts the name and default text if that name is absent, then gives each name without any
 * value rows one value per language template, copied from its default.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;

#nullable disable

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20211122114402_translate-export-limit")]
	public partial class translateexportlimit : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The right join keeps only names missing from CustomStringNames, so running this
			// again adds no duplicate name. The second insert crosses names with LanguageTemplates
			// and skips any name that already has a value row under any template.
			migrationBuilder.Sql(
			   @"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'EXPORT.LIMIT_EXCEEDED', 'Too many records to export ({{num}})'
				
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

		protected override void Down(MigrationBuilder migrationBuilder)
		{
		}
	}
}
