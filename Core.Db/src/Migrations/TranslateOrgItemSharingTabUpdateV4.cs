/*
 * Seeds one UI text string into the custom string tables, first as a name with default text, then
 * as per-language values copied from that default for every language template.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Microsoft.SqlServer.Server;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230126135157_TranslateOrgItemSharingTabUpdateV4")]
    public partial class TranslateOrgItemSharingTabUpdateV4 : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The right join with WHERE n.Id is null inserts only names not yet present. The
            // second insert then covers any name with no value rows at all, giving it one row per
            // language template.
            migrationBuilder.Sql(@"
			   DECLARE @stringsToAdd TABLE
				(
				  csname nvarchar(255),
				  csvalue nvarchar(max)
				)
 
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'ITEMS.VIEW.ITEM_SHARED_AMONG_ORGANIZATIONS', 'This item is shared among organizations'
				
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
        /// Reverting this migration leaves the inserted strings in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
