/*
 * Adds one error-message string to the database. The migration first registers the string's name
 * with its default text, then seeds a value row for it in each language template.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20230201135944_TranslateOrgItemSharingTabUpdateV5")]
public partial class TranslateOrgItemSharingTabUpdateV5 : Migration
{
	protected override void Up(MigrationBuilder migrationBuilder)
	{
		// The right join with n.Id null inserts only names that are not already registered, so
		// running it again adds no duplicates. The second insert covers every name that has no
		// value rows at all, not just this one. It copies the name's default text once for each
		// LanguageTemplates row.
		migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'ORG_ITEM_SHARING.ITEMS_UPDATE_ERROR.MESSAGE', 'Updating of items shared from another Organization is not allowed'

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

	protected override void Down(MigrationBuilder migrationBuilder)
	{
	}
}
