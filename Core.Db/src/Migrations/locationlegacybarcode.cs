/*
 * Schema migration that gives Locations a nullable LegacyBarcode text column of up to 200
 * characters, indexes it, and seeds a "Legacy Barcode" display string into the custom string
 * tables. Down drops the index and then the column.
 */
namespace Core.Db.Migrations
{
	using Microsoft.EntityFrameworkCore;
	using Microsoft.EntityFrameworkCore.Infrastructure;
	using Microsoft.EntityFrameworkCore.Migrations;

	[DbContext(typeof(TrackerContext))]
	[Migration("20210628095028_location-legacy-barcode")]
	public partial class locationlegacybarcode : Migration
	{
		/// <inheritdoc />
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			migrationBuilder.AddColumn<string>(
				name: "LegacyBarcode",
				table: "Locations",
				maxLength: 200,
				nullable: true);

			// The index lets rows be looked up by their legacy barcode without a full table scan.
			migrationBuilder.CreateIndex(
				name: "IX_LegacyBarcode",
				table: "Locations",
				column: "LegacyBarcode");

			// The first insert adds the string name only if no row with that name exists. The
			// second finds each name that has no value rows at all and adds one row for every
			// language template, using the name's default value.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'TP_LOCATION.LEGACY_BARCODE', 'Legacy Barcode'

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

		/// <inheritdoc />
		protected override void Down(MigrationBuilder migrationBuilder)
		{
			// The index is dropped first because a column cannot be dropped while an index still
			// refers to it.
			migrationBuilder.DropIndex(
				name: "IX_LegacyBarcode",
				table: "Locations");

			migrationBuilder.DropColumn(
				name: "LegacyBarcode",
				table: "Locations");
		}
	}
}
