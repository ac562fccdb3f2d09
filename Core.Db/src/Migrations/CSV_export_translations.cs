/*
 * Entity Framework Core migration that runs raw SQL against the localized string tables. Up adds a
 * CSV export string key with one value per language template, then renames a grid string key and
 * its text to mention CSV. Down reverses the three updates.
 */
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Core.Db;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210826173528_CSV_export_translations")]
    public partial class CSV_export_translations : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {


            // The first right join inserts only names not already present. The second adds one row
            // per language template, holding the default value, for any name with no values at
            // all. For example, one new name and three templates give three rows. The LIKE
            // patterns have no wildcards, so they match whole strings. The last update touches
            // every matching value, whatever its key.
            migrationBuilder.Sql(@"
                DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'EXPORT.SELECTED_CSV', 'Selected - CSV'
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
				
				
					UPDATE 
						CustomStringNames   
					SET 
						[Name] = 'BSGRID.SUBSET_OF_SEARCH_RESULTS_CSV' 
					WHERE 
						[Name] LIKE 'BSGRID.SUBSET_OF_SEARCH_RESULTS'
					UPDATE 
						CustomStringNames   
					SET 
						DefaultValue = 'Subset of Search Results - CSV' 
					WHERE 
						[Name] LIKE 'BSGRID.SUBSET_OF_SEARCH_RESULTS_CSV'
					UPDATE 
						CustomStringValues 
					SET 
						[Value] = 'Subset of Search Results - CSV'
					WHERE 
						[Value] LIKE 'Subset of Search Results'
			");

        }
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The rename runs first, so the DefaultValue update can find the restored key.
            migrationBuilder.Sql(@"
					UPDATE 
						CustomStringNames   
					SET 
						[Name] = 'BSGRID.SUBSET_OF_SEARCH_RESULTS' 
					WHERE 
						[Name] LIKE 'BSGRID.SUBSET_OF_SEARCH_RESULTS_CSV'
					UPDATE 
						CustomStringNames   
					SET 
						DefaultValue = 'Subset of Search Results' 
					WHERE 
						[Name] LIKE 'BSGRID.SUBSET_OF_SEARCH_RESULTS'
					UPDATE 
						CustomStringValues 
					SET 
						[Value] = 'Subset of Search Results'
					WHERE 
						[Value] LIKE 'Subset of Search Results - CSV'
			");
        }
    }
}
