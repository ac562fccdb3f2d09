/*
 * Seeds two organisation-settings labels as custom string names and gives each name that has no
 * stored values a value per language template. Up does this in one raw SQL batch.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
    [Migration("20210827123935_CustomStrOrgDefaultDateTimeFormatContainers")]
    public partial class CustomStrOrgDefaultDateTimeFormatContainers : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
			// The right join with n.Id is null adds only names not yet in CustomStringNames. The
			// second insert cross-joins LanguageTemplates, so any name with no value rows, not
			// just these two, gets one row per template holding its DefaultValue.
			migrationBuilder.Sql(@"
			  DECLARE @stringsToAdd TABLE
				(
				  csname nvarchar(255),
				  csvalue nvarchar(max)
				)
				 
 
				INSERT INTO @stringsToAdd (csname , csvalue)
				SELECT  'ORG.SETTINGS.TITLE.DEFAULT.DATE.TIME.FORMAT', 'Default Date Time Format'

				INSERT INTO @stringsToAdd (csname , csvalue)
				SELECT  'ORG.SETTINGS.OVERWRITE.ALL.EXISTING.USERS', 'Overwrite all existing Users' 

				INSERT INTO CustomStringNames (Name , DefaultValue)
					 SELECT s.csname, s.csvalue
					   FROM CustomStringNames n 
						   right join @stringsToAdd s
						   ON n.Name = s.csname
					  WHERE n.Id is null;

	
				INSERT INTO CustomStringValues(CustomStringNameId, Value, LanguageTemplateId)
					 SELECT n.Id, n.DefaultValue, t.Id
					   FROM CustomStringValues v
							right join CustomStringNames n
							ON v.CustomStringNameId = n.Id,
							LanguageTemplates t
					  WHERE v.Id is null;  
			",false);

		}
		/// <summary>
		/// Down is empty, so rolling back leaves the inserted rows in place.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{

		}
	}
}
