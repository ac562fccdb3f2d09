/*
 * Seeds one localized check-in message as an EF Core migration. The message is added to
 * CustomStringNames under its key with an English default only when that name is absent. Then
 * every string name that has no values yet gets one value per language template, copied from its
 * default.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230317135406_TranslateOrgItemSharingCheckInTab")]
    public partial class TranslateOrgItemSharingCheckInTab : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both inserts match on missing rows, so running the script again adds no duplicates.
            // The second insert also covers any other name that has no values yet.
            migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'ITEMS.CHECK_IN.DOES_NOT_BELONG_TO_CURRENT_OFFICE', '- Previous location must belong to the current office.'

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
