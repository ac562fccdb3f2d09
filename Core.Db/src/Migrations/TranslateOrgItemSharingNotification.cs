/*
 * Adds an email subject and a body, with {0} and {1} placeholders, to the custom string names,
 * then gives every language template a value copied from each default.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20230410094744_TranslateOrgItemSharingNotification")]
public partial class TranslateOrgItemSharingNotification : Migration
{
	protected override void Up(MigrationBuilder migrationBuilder)
	{
		// The right join keeps only names absent from CustomStringNames, so rerunning adds no
		// duplicates. The second insert ignores language, so any name, old or new, with no value
		// row at all gets its default once per template.
		migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'EMAIL.ORG_ITEM_SHARING.ACCESS_REQUEST.SUBJECT',
                       'Notice: Org Item Sharing notification'
                 UNION ALL
				SELECT 'EMAIL.ORG_ITEM_SHARING.ACCESS_REQUEST.BODY',
'There is a pending request from another organization ({0}) for allowing Item Sharing.
<br/><br/>
Please check it out under <a href=""{1}"">Settings > Organization > Org Item Sharing</a>.';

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
	/// Rolling back leaves the inserted names and values in place.
	/// </summary>
	protected override void Down(MigrationBuilder migrationBuilder)
	{
	}
}
