/*
 * EF Core migration that changes the default text of one custom string and then overwrites every
 * stored value of that string with the new default.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20210928144511_ChangeCustomStringContainers")]
	public partial class ChangeCustomStringContainers : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The second UPDATE reads n.DefaultValue, so it must run after the first to copy the
			// new text. Name is matched by the join and set to the same value.
			migrationBuilder.Sql(@"
			   DECLARE @stringsToUpdate TABLE
				(
				  csname nvarchar(255),
				  csvalue nvarchar(max)
				)
 
				INSERT INTO @stringsToUpdate (csname , csvalue)
				SELECT  'RND_AUDIT.INCLUDE_ITEMS_IN_CONTAINERS', 'Include Items in Container'

				UPDATE CustomStringNames
					 SET Name = s.csname,
						 DefaultValue = s.csvalue
					   FROM CustomStringNames AS n 
						    INNER JOIN @stringsToUpdate as s
						    ON n.Name = s.csname
				WHERE n.Name = s.csname;

	
				UPDATE CustomStringValues
					 SET value = n.DefaultValue
					  FROM CustomStringValues AS v
							INNER JOIN CustomStringNames AS n
							ON v.CustomStringNameId = n.Id
							INNER JOIN @stringsToUpdate AS s
						    ON n.Name = s.csname
					  WHERE v.CustomStringNameId = n.Id;

			");
		}

		/// <summary>
		/// Rolling back leaves the changed defaults and values in place.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{

		}
	}
}
