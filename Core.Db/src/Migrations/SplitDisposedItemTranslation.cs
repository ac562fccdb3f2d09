/*
 * Seeds three item-split error strings as custom string names with default English text, then
 * gives language templates a value row for them, all in one SQL batch run by Up.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20220617215336_SplitDisposedItemTranslation")]
	public partial class SplitDisposedItemTranslation : Migration
	{


		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// New names are inserted only where no name row matches. The values insert cross-joins
			// with every language template, but only for names (of any kind) that have no value
			// row at all.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'ITEM.SPLIT.DISPOSE_ITEM_ERROR', 'Cannot split disposed item'
					union all
				SELECT 'ITEM.SPLIT.PARENT_ITEM_NOT_FOUND', 'Parent Item not found'
					union all
				SELECT 'ITEM.SPLIT.INVALID_PARENT_ITEM_SEQ', 'Parent Item Sequential org# invalid'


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
		/// Leaves the inserted rows in place.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{
			
		}
	}
}
