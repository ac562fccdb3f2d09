/*
 * Seeds three localized UI strings through raw SQL when the migration is applied, adding each
 * missing name with its default text and then a value row per language template.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211231222112_CustomFormDataWarningTranslation")]
    public partial class CustomFormDataWarningTranslation : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {

			// The right join with a null Id keeps only names not yet stored, so reruns add no
			// duplicate names; the value insert pairs every name lacking any value row, not only
			// these three, with each language template.
			migrationBuilder.Sql(@"
			   DECLARE @stringsToAdd TABLE
				(
				  csname nvarchar(255),
				  csvalue nvarchar(max)
				)
 
				INSERT INTO @stringsToAdd (csname , csvalue)
				SELECT  'GENERAL.CONTINUE_UNSAVED', 'Are you sure you want to continue?'
					union all
				SELECT  'GENERAL.BUTTON_CONTINUE', 'Continue'
					union all
				SELECT  'CUSTOM_FORM.UNSAVED_MASS_IMPORT',  'All unsaved changes changes will be lost.';

				INSERT INTO CustomStringNames (Name , DefaultValue)
					 SELECT s.csname, s.csvalue
					   FROM CustomStringNames n 
						   right join @stringsToAdd s
						   ON n.Name = s.csname
					  WHERE n.Id is null;

	
				INSERT INTO CustomStringValues(CustomStringNameId, Value, LanguageTemplateId)
					 SELECT n.Id, n.DefaultValue, t.Id
					   FROM CustomStringValues v
							right join CustomStringNames n
							ON v.CustomStringNameId = n.Id,
							LanguageTemplates t
					  WHERE v.Id is null;

			", false);

        }

        /// <summary>
        /// Rolling back makes no changes, so the added rows stay in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
