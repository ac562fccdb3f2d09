/*
 * Seeds two barcode-scan custom string names with English defaults, then gives every name lacking
 * any value row one row per language template, set to its default. Up runs it all as one SQL
 * batch; Down is empty.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.SqlServer.Infrastructure;
using Core.Db;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220901110243_NewScanBarcodeCustomStrings")]
    public partial class NewScanBarcodeCustomStrings : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The first insert keeps only names not yet in CustomStringNames. The second covers
            // every name with no value row at all, not just these two: with 3 templates, 2 new
            // names add 6 rows.
            migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'BARCODE_SCAN.SCAN_RESULT', 'Scan Result'
				UNION ALL
				SELECT  'BARCODE_SCAN.TIME_OF_SCAN', 'Time of Scan' 
				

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
			", suppressTransaction: false);
        }

        /// <summary>
        /// Rolling back removes none of the seeded names or values.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
