/*
 * Adds a permission message to the custom string tables through raw SQL run by Up. The name and
 * its default text go into CustomStringNames unless that name exists, then every name with no
 * value rows at all gets one value per language template, copied from its default.
 */
#pragma warning disable 1591

using Core.Db;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20220315133855_CustomStringChangePersonTypePermission")]
	public partial class CustomStringChangePersonTypePermission : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The right joins with IS NULL filters skip rows that already exist, so rerunning adds
			// no duplicates. The comma after the join cross-joins LanguageTemplates, so with three
			// templates one new name gets three value rows.
			migrationBuilder.Sql
			(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'PEOPLE.CHANGE_PERSON_TYPE_NOTES_PERMISSIONS', 'You do not have permissions to change person type or note to this case.'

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

#pragma warning restore 1591
