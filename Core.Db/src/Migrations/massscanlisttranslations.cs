/*
 * Entity Framework Core migration that adds three MASS import UI strings to CustomStringNames,
 * then gives any string name with no CustomStringValues rows a value in every language template,
 * using its default text; rolling back removes nothing.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    /// <summary>
    /// Adds translations for MASS scan list functionality
    /// </summary>
    [DbContext(typeof(TrackerContext))]
    [Migration("20211111195608_mass-scan-list-translations")]
    public partial class massscanlisttranslations : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each right join filtered on a null key inserts only what is missing, so rerunning
            // skips existing names. A name with no values at all gets one row per template: with 3
            // templates, that is 3 rows. Passing false keeps the script inside the migration
            // transaction.
            migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				
				SELECT 'MASS.IMPORT.BARCODES.MODAL_HEADER', 'Add Item Barcodes and Item Serial Numbers'
					UNION All
			    SELECT 'MASS.IMPORT.BARCODES.BUTTON_TOOLTIP', 'Enter a list of item barcodes and/or serial numbers'
					UNION ALL
				SELECT 'MASS.IMPORT.ITEMS_NOT_FOUND_SOME_VALUES', 'Items are not found for some values in the list: '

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
        /// Left empty, so reverting keeps the inserted names and values.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            
        }


    }
}
