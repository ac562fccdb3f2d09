/*
 * Seeds five text strings for the data-delete dialog into the custom string tables, adding each
 * missing name with its default text and then one value row per language template.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Infrastructure.Internal;
using Toolbelt.ComponentModel.DataAnnotations.Schema.V5;

namespace Core.Db.Migrations {
	[DbContext(typeof(TrackerContext))]
	[Migration("20220113195152_org-deleter-translations")]
	public partial class orgdeletertranslations : Migration {

		protected override void Up(MigrationBuilder migrationBuilder) {
			// Names go in only where the right join finds no existing row, so reruns skip them;
			// values then go to every name that has no value yet, one per language template, so a
			// name with any value gets none.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'ORG.DATA.DELETE_HEADER', 'This action will permanently delete data. Are you sure?'
					union all
				SELECT 'ORG.DATA.DELETE.CASE_CONFIRM', 'Please, type the case number to confirm:'
					union all
				SELECT 'ORG.DATA.DELETE.ORG.OFFICE_CONFIRM', 'Please, type the name of the {{ targetType }} to confirm:'
					union all
				SELECT 'ORG.DATA.DELETE._PROGRESS_WAIT', 'Data is being deleted, please wait.'
					union all
				SELECT 'ORG.DATA.DELETE.MODAL_TITLE', 'Data Delete {{ targetType }} :'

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
		/// Empty, so rolling back leaves the seeded rows in place.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder) {
		}
	}
}
