/*
 * Adds three organization item sharing translation keys with English defaults to
 * CustomStringNames, then seeds CustomStringValues with those defaults for every language
 * template, all in one SQL batch. Down is empty, so rolling back leaves these rows in place.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
	/// <inheritdoc />
	/// <summary>
	/// Migration to insert translation texts into the database
	/// </summary>
	[DbContext(typeof(TrackerContext))]
	[Migration("20221219104801_TranslateOrgItemSharingTabUpdate")]
	public partial class TranslateOrgItemSharingTabUpdate : Migration
	{
		/// <inheritdoc />
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// Each right join with an IS NULL test keeps only rows lacking a match, so existing
			// names are skipped. The value join ignores template, so any name with no values at
			// all gets one per template. With two templates and three new names, that gives six
			// rows.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'ORG_ITEM_SHARING.ALERT_REVOKE_ERROR.MESSAGE', 'Sharing Access can not be revoked. Some Items are shared between your organization and the corresponding organization.'
					union all
				SELECT 'ORG_ITEM_SHARING.SELECT_ORGANIZATION_TO_SHARE', 'Select the organization to share items with'
					union all
				SELECT 'ORG_ITEM_SHARING.ALERT_ORGANIZATION_ITEM_SHARING_OFF.MESSAGE', 'Organization Item Sharing is off'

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


		/// <inheritdoc />
		protected override void Down(MigrationBuilder migrationBuilder)
		{
		}
	}
}
