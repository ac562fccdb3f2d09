/*
 * Seeds seven default UI strings for mass media downloads into the custom string tables, then
 * fills missing per-template values from their defaults; Down reverses none of it.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations {
	[DbContext(typeof(TrackerContext))]
	[Migration("20220119105217_translate-mass-download-media")]
	public partial class translatemassdownloadmedia : Migration {
		/// <summary>
		/// Stages the strings in a table variable so that both inserts can filter against existing
		/// rows within a single batch.
		/// </summary>
		protected override void Up(MigrationBuilder migrationBuilder) {
			// Only staged names with no existing match are added. The second insert then gives any
			// name that has no value rows one row per language template, using its default; with 3
			// templates, the 7 new names yield 21 rows. Passing false keeps this SQL inside the
			// migration transaction.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'MEDIA.MASS_DOWNLOAD_FOLDERS.NO_MEDIA', 'No media found to download.'
						union all
				SELECT 'MEDIA.MASS_DOWNLOAD_FOLDERS.LIMIT_EXCEEDED', '{{num}} results are returned which is too many to be downloaded.'
						union all
				SELECT 'MEDIA.MASS_DOWNLOAD_FOLDERS.SIZE_LIMIT_EXCEEDED', 'A total size of {{size}} is returned which is too much to be downloaded.'
						union all
				SELECT 'MEDIA.MASS_DOWNLOAD_FOLDERS.CASES_AND_ITEMS', 'Download All Active Media from Case & Items'
						union all
				SELECT 'MEDIA.MASS_DOWNLOAD_FOLDERS.CASES', 'Download All Active Case Media'
						union all
				SELECT 'MEDIA.MASS_DOWNLOAD_FOLDERS.ITEMS', 'Download All Active Items Media'
						union all
				SELECT 'MEDIA.MASS_DOWNLOAD_FOLDERS.TRANSACTIONS', 'Download All Active Transactions Media'
				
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
			",
					 false
				);
		}

		/// <summary>
		/// Rollback is a no-op, so the inserted names and values remain.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder) {
		}
	}
}
