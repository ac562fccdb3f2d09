/*
 * Adds five title/rank custom strings and fills in their per-language values when the migration is
 * applied. The first insert adds each name only if no CustomStringNames row has that name, so
 * running it again skips existing names. The second insert then gives each language template a
 * value row copied from the name's default.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220615125438_SystemUserTitleCustomString")]
    public partial class SystemUserTitleCustomString : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The value insert covers every name in CustomStringNames that has no value rows at
            // all, not only the five above, and adds one row per LanguageTemplates row.
            migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)		

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'GENERAL.TitleRank', 'Title/Rank' 
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'USER_TITLERANK.ADD.MODAL_HEADING', 'Add Title/Rank'
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'USER_TITLERANK.EDIT.MODAL_HEADING', 'Edit Title/Rank' 
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'NAV.USER_TITLE_RANK', 'User Title/Rank' 
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'ORGS.SETTINGS.USER_TITLE.HEADING', 'User Title/Rank'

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
        /// Rolling back does nothing, so the added names and values stay in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
