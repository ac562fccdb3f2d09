/*
 * Adds the translatable string keys used as media export column headers, as an Entity Framework
 * migration. Up runs one SQL batch that inserts each name with its default text and then seeds
 * values per language template; Down does nothing.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
	[Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(TrackerContext))]
	[Microsoft.EntityFrameworkCore.Migrations.Migration("20220503203912_MediaExportTranslations")]
	public partial class MediaExportTranslations : Migration
	{
		/// <summary>
		/// Keys already present in CustomStringNames are skipped, so no duplicate names are added.
		/// </summary>
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The second insert covers any name, not only these ten, that has no value rows: it
			// gets one row per language template holding its default, so three templates give
			// three rows. A name with values in some templates gets none.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)

				SELECT  'GENERAL.PERSON_ID', 'Person Guid'
					UNION ALL
				SELECT  'EXPORTS.CHECK_IN.RETURNED_BY_PERSON_ID', 'Returned By Person Id'
					UNION ALL 
				SELECT  'EXPORTS.CHECK_IN.CHECKED_IN_BY_USER_ID', 'Checked In By User Id'
					UNION ALL 
				SELECT  'EXPORTS.CHECK_OUT.CHECKED_OUT_TO_PERSON_ID', 'Checked Out To Person Id'
					UNION ALL
				SELECT  'EXPORTS.CHECK_OUT.CHECKED_OUT_BY_USER_ID', 'Checked Out By User Id'
					UNION ALL
				SELECT  'EXPORTS.DISPOSAL.DISPOSED_BY_USER_ID', 'Disposed By User Id'
					UNION ALL
				SELECT  'EXPORTS.MOVE.MOVED_BY_USER_ID', 'Moved By User Id'
					UNION ALL
				SELECT  'EXPORTS.TRANSFER.TRANSFER_TO_PERSON_ID', 'Transfer To Person Id'
					UNION ALL
				SELECT  'EXPORTS.TRANSFER.TRANSFER_FROM_USER_ID', 'Transfer From User Id'
					UNION ALL
				SELECT  'EXPORTS.ENTITY_ID', 'Entity Id'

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
		/// Reverting runs no SQL, so rows added by Up remain.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{
		}
	}
}
