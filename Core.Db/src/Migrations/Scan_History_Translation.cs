/*
 * Adds two barcode scan history strings to the custom string tables and gives each a value for
 * every language template. Up runs a single SQL batch, and Down is empty, so reverting keeps the
 * rows.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220310152415_Scan_History_Translation")]
    public partial class Scan_History_Translation : Migration
    {

        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The right joins filtered on a null Id skip names that already exist, so a rerun adds
            // no duplicate names. Values are added for any name that has no value row at all, one
            // row per template: 2 new names and 3 templates give 6 rows.
            migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'BARCODE_SCAN.HISTORY', 'Scan history'
				union all
				SELECT  'BARCODE_SCAN.TYPE', 'Type'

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
