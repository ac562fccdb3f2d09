/*
 * Entity Framework Core migration that adds a non-nullable bit column to TaskTemplates with a
 * default of false, then runs raw SQL to seed a custom string name and its per-language values. Up
 * and Down are invoked by the migrations runner; Down removes only the column.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20230517132646_UseDispoAuthAction")]
	public partial class UseDispoAuthAction : Migration
	{
		/// <summary>
		/// The SQL skips the name if it already exists, then gives every custom string name with no
		/// value rows one row per language template, using its default value.
		/// </summary>
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// New property
			migrationBuilder.AddColumn<bool>(
					name: "UseDispositionAuthorizationActions",
					table: "TaskTemplates",
					type: "bit",
					nullable: false,
					defaultValue: false);

			// New Custom string property
			migrationBuilder.Sql(@"

            DECLARE @stringsToAdd TABLE
			    (
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
			    IF NOT EXISTS (Select * from dbo.CustomStringNames where [Name] = 'TASK_TEMPLATE.TASK_USE_DISPOSITION_AUTHIRUZATION_ACTIONS')
                   BEGIN
                       INSERT INTO @stringsToAdd(csname, csvalue)
			            SELECT 'TASK_TEMPLATE.TASK_USE_DISPOSITION_AUTHIRUZATION_ACTIONS',
                        'Use Disposition Authorization Actions'          
                   END 

				INSERT INTO CustomStringNames(Name, DefaultValue)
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

		protected override void Down(MigrationBuilder migrationBuilder)
		{
			// Seeded custom string names and values stay in place after rollback.
			migrationBuilder.DropColumn(
				name: "UseDispositionAuthorizationActions",
				table: "TaskTemplates");
		}
	}
}
