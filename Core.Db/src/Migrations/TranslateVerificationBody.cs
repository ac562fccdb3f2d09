/*
 * Seeds an email verification details template string, adding its name with a default value and
 * then copying that default into each language template.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20230406134118_TranslateVerificationBody")]
	public partial class TranslateVerificationBody : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The name is inserted only if absent, so a rerun adds no duplicate; any name with no
			// values at all then gets one value per language template, taken from its default.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'EMAIL.VERIFICATION.DETAILS',
                       '<b>{0}</b> <br/>Item Count: {1} <br/>Transaction Date: {2} <br/><br/> Please see item details in the file attached<br/>'

				INSERT INTO CustomStringNames(Name, DefaultValue)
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
			");
		}

		/// <summary>
		/// Rolling back leaves the added rows in place.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{

		}
	}
}
