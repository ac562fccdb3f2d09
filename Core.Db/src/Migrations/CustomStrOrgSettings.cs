/*
 * Entity Framework Core migration that seeds three organization-settings string names and then
 * adds default-valued rows for each language template.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))] 
	[Migration("20211515190155_CustomStrOrgSettings")]

	public partial class CustomStrOrgSettings : Migration
	{
		/// <summary>
		/// The first insert adds only names not already stored: the right join leaves n.Id null for
		/// a missing name, so re-running skips existing ones.
		/// </summary>
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The second insert covers every stored name, not only these three; a name with no
			// value row gets one row per language template holding its default.
			migrationBuilder.Sql(@"
				 DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'ORGS.SETTINGS.FIELDS.FORMS', 'Fields & Forms Settings'
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'ORGS.SETTINGS.DROPDOWN.OPTIONS', 'Dropdown Options'
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'ORGS.SETTINGS.ITEM.TRANSACTIONS', 'Item Transactions' 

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
		/// Down is empty, so rolling back leaves the seeded rows in place.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{
		}
	}
}
