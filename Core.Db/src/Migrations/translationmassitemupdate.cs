/*
 * Adds two UI strings to the localisation tables when the migration runs upward, using one raw SQL
 * batch; reverting removes nothing.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20211228120516_translation-mass-item-update")]
	public partial class translationmassitemupdate : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// Names already present in CustomStringNames are skipped by the right join on Name.
			// The second insert adds a value for every language template, using the default text,
			// but only for names with no value rows at all. A name with a value in even one
			// template gets nothing new.
			migrationBuilder.Sql("\r\n\t\t\t\tDECLARE @stringsToAdd TABLE\r\n\t\t\t\t(\r\n\t\t\t\t\tcsname nvarchar(255),\r\n\t\t\t\t\tcsvalue nvarchar(max)\r\n\t\t\t\t)\r\n\t\t\t\tINSERT INTO @stringsToAdd(csname, csvalue)\r\n\t\t\t\tSELECT 'ITEMS.MODIFIED.TITLE', 'Items Modified'\r\n\t\t\t\t\tunion all\r\n\t\t\t\tSELECT 'ITEMS.MODIFIED.DETAILS', 'One of more items you are attempting to edit have been modified by another user or process. The current version of the items will be loaded.'\r\n\t\t\t\t\r\n\t\t\t\tINSERT INTO CustomStringNames(Name, DefaultValue)\r\n\t\t\t\t\tSELECT \r\n\t\t\t\t\t\ts.csname, s.csvalue\r\n\t\t\t\t\tFROM \r\n\t\t\t\t\t\tCustomStringNames n\t\r\n\t\t\t\t\t\t\tright join @stringsToAdd s\r\n\t\t\t\t\t\t\tON n.Name = s.csname\r\n\t\t\t\t\tWHERE n.Id is null;\r\n\r\n\t\t\t\tINSERT INTO CustomStringValues(CustomStringNameId, Value, LanguageTemplateId)\r\n\t\t\t\t\tSELECT \r\n\t\t\t\t\t\tn.Id, n.DefaultValue, t.Id\r\n\t\t\t\t\t FROM \r\n\t\t\t\t\t\tCustomStringValues v\r\n\t\t\t\t\t\t\tright join CustomStringNames n\r\n\t\t\t\t\t\t\tON v.CustomStringNameId = n.Id,\r\n\t\t\t\t\t\t\t\tLanguageTemplates t\r\n\r\n\t\t\t\t\tWHERE v.Id is null;\r\n\t\t\t");
		}

		/// <summary>
		/// Leaves the inserted rows in place.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{
		}
	}
}
