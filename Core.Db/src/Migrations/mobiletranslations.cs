/*
 * Seeds six mobile UI strings as custom string names, then gives every name that has no value rows
 * a default-valued entry for each language template, all in one SQL batch run by Up.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220516141843_mobile-translations")]
    public partial class mobiletranslations : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {

			// The first insert keeps only staging rows with no matching name, so names already
			// present are skipped on a rerun. The second covers all names, not just these six: a
			// name with no value row gets one per language template, copied from its default,
			// while a name with values for some templates gets none added.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'GENERAL.SELECT_CASE', 'Select Another Case'
					union
				SELECT 'GENERAL.SCAN_BARCODE', 'Scan barcode'
					union
				SELECT 'GENERAL.BACK_TO_HOMEPAGE', 'Back to Homepage'
					union
				SELECT 'GENERAL.CANCEL_GO_BACK', 'Cancel and Go Back'
					union
				SELECT 'CASE.REOPEN_ERROR', 'Failed to reopen requested case. Try later.'
					union
				SELECT 'ITEM.ADD.CLOSED.CASE_ERROR', 'Before adding new items to it, the case should be reopened from the office where it was initially created.'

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
        /// Rolling back leaves the inserted names and values in the database.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
