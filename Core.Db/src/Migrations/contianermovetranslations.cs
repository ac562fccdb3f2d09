/*
 * EF Core migration that registers two scan-page strings as custom string names with default text,
 * then seeds those defaults as values for each language template.
 */
using System;
using Core.Db;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211025205029_contianer-move-translations")]
    public partial class contianermovetranslations : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
			// The right join with n.Id is null inserts only names not already present. The comma
			// cross-joins LanguageTemplates, so a name with no value rows gets one per template
			// (three templates, three rows), while a name with any value row gets none.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				
				SELECT 'SCAN.PAGE.SCAN_LABEL', 'Enter Item Barcode, Container Barcode, or Item Serial Number'
			     UNION ALL
				SELECT 'SCAN.PAGE.SCAN_TOOLTIP', 'Type or scan an item barcode, location barcode, or item serial number'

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
        /// Empty, so reverting this migration keeps the inserted rows.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
