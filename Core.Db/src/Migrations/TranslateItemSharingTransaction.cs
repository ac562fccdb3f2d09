/*
 * Adds six item-sharing and transaction message strings to CustomStringNames as an EF Core
 * migration, then seeds their default text into CustomStringValues for each language template. Up
 * runs one raw SQL batch; Down is empty, so rolling back leaves the rows.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20220726162346_TranslateItemSharingTransaction")]
	public partial class TranslateItemSharingTransaction : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The right join with WHERE n.Id is null keeps only names not yet present, so
			// rerunning adds no duplicates. The second insert covers every name with no value rows
			// at all, crossed with all templates: six new names and three templates give 18 rows.
			// Passing false keeps the batch inside the migration transaction.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'ITEMS.CHECK_OUT.MESSAGE_NO_ACTIVE_ORGANIZATIONS', 'No active Organizations for Item Sharing found'
					union all
				SELECT 'ITEMS.CHECK_OUT.IS_CHECK_OUT_TO_ORGANIZATION', 'Check Out to Organization'
					union all
				SELECT 'TRANSACTION.ORG_ITEM_SHARING_NO_PERMISSIONS.MESSAGE', 'You don''t have permissions to perform Org Item Sharing transaction.'
					union all
				SELECT 'TRANSACTION.SOME_ITEMS_IN_SHARED_ORG.MESSAGE', 'Can not perform this transaction. One or more selected item(s) are currently shared to a different organization.'
					union all
				SELECT 'TRANSACTION.SOME_ITEMS_CREATED_IN_MULTIPLE_ORG.MESSAGE', 'Can not perform a transaction for Items created in more than one single Organization.'
					union all
				SELECT 'TRANSACTION.SOME_ITEMS_IN_DIFFERENT_ORG.MESSAGE', 'Can not perform a transaction for Items currently located in multiple different Organizations.'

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

		protected override void Down(MigrationBuilder migrationBuilder)
		{

		}
	}
}
