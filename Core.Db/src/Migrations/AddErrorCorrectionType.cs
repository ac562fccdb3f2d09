/*
 * Seeds localized UI strings for error correction actions. Staged name/default pairs are added to
 * CustomStringNames, then value rows are created in CustomStringValues, so the new strings appear
 * in every language template.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20221106195036_AddErrorCorrectionType")]
    public partial class AddErrorCorrectionType : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The right join kept only where n.Id is null adds just the staged names not already
            // in CustomStringNames. The second insert covers every name with no value row at all,
            // not only these five, and cross joins LanguageTemplates to give one row per template
            // using the default text.
            migrationBuilder.Sql(@"
            DECLARE @stringsToAdd TABLE(csname nvarchar(255), csvalue nvarchar(max))

                INSERT INTO @stringsToAdd(csname, csvalue)
                    SELECT 'TASKS.SETTINGS.TSK_DATA', 'System Available Options'
                        UNION ALL
                    SELECT 'ERROR_CORRECTION_ACTION.TITLE', 'Error Correction Actions'
                        UNION ALL
                    SELECT 'ERROR_CORRECTION_ACTION.ADD.MODAL_HEADING', 'Add New Error Correction Action'
                        UNION ALL
                    SELECT 'ERROR_CORRECTION_ACTION.EDIT.MODAL_HEADING', 'Edit Error Correction Action'
                        UNION ALL
                    SELECT 'TASK.ERROR_CORRECTION_ACTION', 'Error Correction Action'
						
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
        /// Down is empty, so rolling back leaves the inserted strings in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
