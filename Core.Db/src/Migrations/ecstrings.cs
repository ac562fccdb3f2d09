/*
 * Adds five UI text entries about the Evidence.com connection to the custom string tables, as an
 * EF Core migration bound to TrackerContext; Up runs one SQL batch and Down does nothing.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Core.Db;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20210722164636_ec-strings")]
	public partial class ecstrings : Migration

	{
		/// <summary>
		/// All work happens in the single SQL batch below; its second argument, false, keeps that
		/// batch inside the migration's transaction.
		/// </summary>
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The right join keeps only names absent from CustomStringNames, so a rerun adds no
			// duplicate names. The second insert gives every name that has no value rows at all,
			// not just the five new ones, one row per language template, using the default as the
			// value. For example, with three templates the five new names yield fifteen rows.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'EC_CACHE', 'The Evidence.com data that you are viewing may be cached and will be updated every 5 minutes.  Check back if you''re not seeing current data'
					union all
				SELECT  'ORGS.SETTINGS.EC_TEST_BUTTON', 'Test'
					union all
				SELECT  'ORGS.SETTINGS.EC_TEST_PASS', 'Connection to Evidence.com successful'
					union all
				SELECT  'ORGS.SETTINGS.EC_TEST_FAIL', 'Failed to connect to Evidence.com'
					union all
				SELECT  'CASE.CASE_EVIDENCE_COM_AMOUNT', 'Amount of data in Evidence.com'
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
		/// Empty, so rolling back leaves the inserted names and values in the database.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{

		}
	}
}
