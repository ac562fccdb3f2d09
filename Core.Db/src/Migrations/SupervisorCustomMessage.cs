/*
 * EF Core migration that adds two supervisor messages to the custom string names when absent, then
 * gives every name with no stored value one default value per language template.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20220929050304_SupervisorCustomMessage")]
	public partial class SupervisorCustomMessage : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
			// The right join with n.Id null picks only names not yet stored, so existing names are
			// kept. The second insert pairs each name with no value rows with all templates: 2
			// such names and 3 templates yield 6 rows.
			migrationBuilder.Sql(@"
				 DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'SUPERVISOR.MASS_ADD_SUPERVISOR_WARNING_MESSAGE', 'Saving will overwrite existing superviors with selected User(s)/User Group(s)'
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'SUPERVISOR.OTHERUSER', 'The supervisor can be any other User or User Group.'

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
        /// Rolling back runs no SQL, so seeded rows remain.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
			}
	}
}
