/*
 * Adds the export label for a transfer's source person as a custom translation string, then gives
 * it a value in every language template.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20230425122125_TransferExportUpdateTranslations")]
	public partial class TransferExportUpdateTranslations : Migration
	{
		/// <inheritdoc />
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The first insert skips names already in CustomStringNames, so a rerun adds no
			// duplicate. The second joins values on the name only, then crosses with every
			// template. Any name with no value at all, such as this new one, gets its default text
			// once per template: with three templates, three rows.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'EXPORTS.TRANSFER.TRANSFER_FROM_PERSON_ID', 'Transferred From Person Id'

				INSERT INTO CustomStringNames(Name, DefaultValue)
					SELECT 
						s.csname, s.csvalue
					FROM 
						CustomStringNames n	
							RIGHT JOIN @stringsToAdd s
							ON n.Name = s.csname
					WHERE n.Id IS NULL;

				INSERT INTO CustomStringValues(CustomStringNameId, Value, LanguageTemplateId)
					SELECT 
						n.Id, n.DefaultValue, t.Id
					 FROM 
						CustomStringValues v
							RIGHT JOIN CustomStringNames n
							ON v.CustomStringNameId = n.Id,
								LanguageTemplates t

					WHERE v.Id IS NULL;
			");
		}

		/// <inheritdoc />
		protected override void Down(MigrationBuilder migrationBuilder)
		{
		}
	}
}
