/*
 * Adds a custom string holding the message shown when a task's notes are hidden over restricted
 * linked objects, then seeds its per-language values.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20220210112409_CustomStringTaskNotesIfRestrictedAttachments")]
public partial class CustomStringTaskNotesIfRestrictedAttachments : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The right joins with null checks make reruns skip existing rows: the name is inserted
        // only if absent, and any name with no value rows at all gets one per language template,
        // copied from its default.
        migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'TASK.NOTES_SECTION_IS_NOT_SHOWN_MESSAGE', 'The notes section is not shown because access to some linked objects is restricted. See your org admin for more details.'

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
    /// Rolling back deletes nothing, so the inserted rows remain.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
    }
}
