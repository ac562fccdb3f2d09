/*
 * Migration that seeds five localizable string keys with default text. Up runs one SQL batch that
 * first adds any missing names to CustomStringNames, then copies each such name's default into
 * CustomStringValues once per language template.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20220112101947_Add_Category_Translation")]
	public partial class Add_Category_Translation : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The right joins keep only rows whose match is missing, so names already present are
			// skipped. The second insert takes every name with no value rows at all, not just the
			// five new ones, and pairs it with each LanguageTemplates row.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'CATEGORY.ITEM', 'Item Category'
					union all
				SELECT  'CATEGORY.EXIST_REPORT', 'Selected Category already exists in report {0}'
					union all 
				SELECT  'DEFAULT.LABEL', 'Default Label'
					union all
				SELECT  'INTELLIGENT_LABEL', 'Intelligent Label'
					union all
				SELECT 'CATEGORY.ITEM.LABEL', 'Please enter an item category'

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
}
