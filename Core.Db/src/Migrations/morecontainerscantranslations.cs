/*
 * Seeds default English text for container-move and scan-page string keys through an Entity
 * Framework Core migration. Up runs raw SQL that first adds missing string names, then fills in
 * per-language values.
 */
using Core.Db;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211108175020_more-container-scan-translations")]
    public partial class morecontainerscantranslations : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
	        // The right join with a null Id test keeps only keys not yet in CustomStringNames, so
	        // reruns add no duplicates. The second insert pairs every name that has no value row
	        // at all with every language template, copying its DefaultValue; names with any
	        // existing value are skipped.
	        migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				
				SELECT 'MOVE_CONTAINER', 'Move Container'
			     UNION ALL
				SELECT 'SCAN.PAGE.CHECKOUT_CONTAINER_ITEMS', 'Checkout Container Items'
			     UNION ALL
				SELECT 'SCAN.PAGE.DISPOSE_CONTAINER_ITEMS', 'Dispose Container Items'
			     UNION ALL
				SELECT 'SCAN.VALUES.LIMIT_MESSAGE', 'You have exceeded the scan limit of 500 values.'
			     UNION ALL
				SELECT 'SCAN.VALUE.ALREADY_IN_LIST_MESSAGE', 'Item with scanned value already in list: '
				 UNION ALL
				SELECT 'GENERAL.CONTAINERS', 'Containers'
			    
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
        /// Down is empty, so rolling back leaves the inserted strings in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
