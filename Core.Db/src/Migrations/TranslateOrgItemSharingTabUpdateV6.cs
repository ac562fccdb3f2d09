/*
 * Entity Framework Core migration that seeds a translatable string for an external organization
 * label into the custom-string tables, with no rollback step.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230307145134_TranslateOrgItemSharingTabUpdateV6")]
    public partial class TranslateOrgItemSharingTabUpdateV6 : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The first insert adds the name only when no row with that name exists. The second
            // adds one value per language template, using the default text, for every name that
            // has no values at all. The false argument keeps this inside the migration
            // transaction.
            migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'GENERAL.EXTERNAL_ORGANIZATION', 'External Organization'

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
			",
            false);
        }

        /// <summary>
        /// Down is empty, so reverting this migration leaves the inserted rows in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
