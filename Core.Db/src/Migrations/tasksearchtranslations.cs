/*
 * Adds two default search strings for the task list to the custom string tables, then gives each
 * language template a value for any string name that has none yet.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Core.Db;
namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20210805151835_task-search-translations")]
	public partial class tasksearchtranslations : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// Each right join with an "Id is null" filter keeps only rows without a match, so
			// reruns add no duplicate names; e.g. a new name with no values and three templates
			// gets three value rows holding its default.
			migrationBuilder.Sql(@"
			   DECLARE @stringsToAdd TABLE
				(
				  csname nvarchar(255),
				  csvalue nvarchar(max)
				)
 
				INSERT INTO @stringsToAdd (csname , csvalue)
				SELECT  'TASKS.SEARCH_PLACEHOLDER', 'Search: Task #, Assigned User or Creator'
					union all
				SELECT  'TASKS.SEARCH_TOOLTIP',  'Search for tasks by Task #, Assigned User or Creator (Email, First Name, or Last Name)';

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

			");
		}

		/// <summary>
		/// Rolling back leaves the inserted rows in place.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{
		}
	}
}
