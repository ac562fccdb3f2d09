/*
 * Seeds one custom string name with its default text, then gives value rows to names that lack
 * any, without duplicating rows that already exist. Rolling back does nothing.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#pragma warning disable IDE0032 // Use auto property
#pragma warning disable IDE0025 // Use expression body for properties
#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20210409210408_add-custom-string")]
	public partial class addcustomstring : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The first insert keeps only table-variable names with no match in CustomStringNames,
			// so a rerun adds nothing. The second insert takes each name with no
			// CustomStringValues row at all and adds one row per language template, holding its
			// default value.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'LOCATIONS.MOVE.DESTINATION_OFFICE', 'Destination Office'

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
		/// Left empty, so reverting this migration keeps the inserted rows.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{
		}
	}
}
