/*
 * EF Core migration that adds two tag-group deactivation confirmation strings, then gives every
 * language template a value for each string name that still has no value rows. The SQL runs inside
 * the migration's transaction because suppressTransaction is false.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20211220115813_translate-deactivate-tags")]
	public partial class translatedeactivatetags : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The right join keeps only new names not already in CustomStringNames, so rerunning
			// adds no duplicates. The second insert pairs each name with no value row at all with
			// every LanguageTemplates row and copies DefaultValue; for example, 2 new names and 3
			// templates add 6 rows.
			migrationBuilder.Sql($@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'TAG_GROUPS.DEACTIVATE_TAGS_CONFIRMATION_TITLE', 'Do you want also to deactivate all tags linked to this group?'
					union all
				SELECT 'TAG_GROUPS.DEACTIVATE_TAGS_CONFIRMATION_TEXT', 'If you keep them active those tags will remain available to all users from this group, but the group itself would not be visible anymore when creating new Group tags.'
				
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

		protected override void Down(MigrationBuilder migrationBuilder)
		{
		}
	}
}
