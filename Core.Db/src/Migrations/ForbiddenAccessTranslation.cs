/*
 * Adds a forbidden-access message to the custom string tables as an EF Core migration: Up runs one
 * SQL batch that inserts the name, then its per-language values.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#region Using for MigrationInfo
using Microsoft.EntityFrameworkCore;
using Core.Db;
using Microsoft.EntityFrameworkCore.Infrastructure;
#endregion

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220222134001_ForbiddenAccessTranslation")]
    public partial class ForbiddenAccessTranslation: Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
			// The right joins keep only rows with no match, so existing names are skipped. The
			// comma cross-joins LanguageTemplates, so every name with no value rows at all, not
			// only this one, gets its DefaultValue once per template.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'PERMISSIONS.FORBIDDEN_NO_ACCESS', 'Forbidden. You do not have access!'				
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
