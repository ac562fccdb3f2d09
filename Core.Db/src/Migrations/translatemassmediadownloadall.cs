/*
 * Seeds six localized display strings in one raw SQL batch. The batch inserts each missing string
 * name with its English default, then adds a per-language value row for every name that has no
 * values yet.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20211201103141_translate-mass-media-download-all")]
	public partial class translatemassmediadownloadall : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The right joins filtered on null ids keep only rows absent on the left, so existing
			// names are skipped. The comma joins LanguageTemplates to every name with no values,
			// giving one default row per template. A name with any value already gets none.
			// Passing false keeps the batch inside the migration transaction.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'MEDIA.MASS_DOWNLOAD_ALL_ACTIVE', 'Mass Download All Active Media'
					union all
				SELECT 'MEDIA.MUST_SEARCH', 'You must perform a search before you can download.'
					union all
				SELECT 'MEDIA.MASS_DOWNLOAD_ALL_ACTIVE.SEPARATE_DRIVES_WARNING_MESSAGE', 'Media are from separate drives and can’t be downloaded together'
					union all
				SELECT 'DOWNLOAD.LIMIT.EXCEEDED_TITLE', 'Download Limit Exceeded'
					union all
				SELECT 'DOWNLOAD.LIMIT_EXCEEDED', 'The query returned {{num}} results which is too many to be downloaded. Please narrow your search if you need to download results.'
					union all
				SELECT 'DOWNLOAD.SIZE_LIMIT_EXCEEDED', 'The query returned a total size of {{size}} which is too much to be downloaded. Please narrow your search if you need to download results.'
				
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
		/// Left empty, so rolling back removes none of the inserted names or values.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{
		}
	}
}
