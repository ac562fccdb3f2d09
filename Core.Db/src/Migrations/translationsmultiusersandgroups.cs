/*
 * Adds two UI strings to the translation tables as an EF Core migration. Up inserts any missing
 * names with English defaults, then gives value rows to names that have none, and Down changes
 * nothing.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations {
	[DbContext(typeof(TrackerContext))]
	[Migration("20220113123623_translations-multi-users-and-groups")]
	public partial class translationsmultiusersandgroups : Microsoft.EntityFrameworkCore.Migrations.Migration {
		protected override void Up(MigrationBuilder migrationBuilder) {
			// A name already in CustomStringNames is skipped. The second insert covers every name
			// with no value row, not just these two, and adds one row per language template: with
			// 3 templates, each new name gets 3 rows.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'GENERAL.USERS_AND_GROUPS', 'Users and groups'
					union all
				SELECT 'SEARCH.ASSIGN_TO_USERS_AND_GROUPS', 'Assign to users and groups'
				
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
		/// Rolling back leaves the inserted rows in place.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder) {
		}
	}
}
