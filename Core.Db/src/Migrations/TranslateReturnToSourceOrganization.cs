/*
 * Adds one custom string name with its default text through raw SQL, then gives each string name
 * that has no values yet one value row per language template. Down is empty, so reverting leaves
 * these rows in place.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations 
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220809090710_TranslateReturnToSourceOrganization")]
    /// <inheritdoc />
    public partial class TranslateReturnToSourceOrganization : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder) {
			// The right join with a null Id check inserts only names not already present, so
			// rerunning adds no duplicates. In the second insert the comma cross-joins every
			// language template, but a name that has a value for any template is skipped entirely;
			// for example, a new name and three templates yield three rows.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'ITEMS.SHARING.IS_RETURN_TO_SOURCE_ORGANIZATION', 'Return To Source Organization'
				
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

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }
    }
}
