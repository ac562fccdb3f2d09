/*
 * Adds a translatable string named GENERAL.SHARED_BY, default text "Shared By", and gives it a
 * value in each language template.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;

    [DbContext(typeof(TrackerContext))]
    [Migration("20220210212221_SharedByTranslation")]
    public partial class SharedByTranslation : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The name is inserted only if CustomStringNames lacks it, so a rerun adds no
            // duplicate. Then every name with no values at all gets its default text once per
            // language template.
            migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'GENERAL.SHARED_BY', 'Shared By'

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
		/// Rollback does nothing, so the added rows remain.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
