/*
 * Seeds localized UI strings for note history, note editing and permission errors when the
 * migration is applied. Up first adds any staged string names missing from CustomStringNames, then
 * gives language templates a value for each name that has none. Down does nothing.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20210921133041_translations-note-update-history")]
    public partial class translationsNoteUpdateHistory : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The first right join with n.Id null keeps only staged names not already stored, so
            // existing names are not duplicated. The second insert joins names to values on name
            // alone and crosses with every template, so any name with no value at all gets one
            // DefaultValue row per template; with three templates, a new name yields three rows.
            migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'GENERAL.CLP.ERROR.NO_UPDATE_PERMISSIONS', 'You don''t have Update permissions'
					union all
				SELECT 'GENERAL.CLP.ERROR.NO_DELETE_PERMISSIONS', 'You don''t have Delete permissions'
					union all
				SELECT 'NOTE.HISTORY', 'Note History'
					union all
				SELECT 'GENERAL.VIEW_HISTORY', 'View History'
					union all
				SELECT 'GENERAL.DELETED_ONLY', 'Deleted'
					union all
				SELECT 'GENERAL.OPTIONS', 'Options'
					union all
				SELECT 'NOTE.EDIT_NOTE', 'Edit Note'
					union all
				SELECT 'NOTE.DELETE_NOTE', 'Delete Note'
					union all
				SELECT 'NOTE.UPDATED_BY', 'Note Updated by'
					union all
				SELECT 'NOTE.HISTORY_DATE', 'History Date'
					union all
				SELECT 'GENERAL.RETURN', 'Return'
					union all
				SELECT 'NOTE.UPDATE', 'Update Note'
					union all
				SELECT 'NOTE.DELETE_CONFIRMATION', 'Are you sure you want to delete selected note?'
				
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
        /// Rolling back this migration leaves the inserted names and values in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
