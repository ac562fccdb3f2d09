/*
 * EF Core migration that resets the default text of three tag-related custom strings and then
 * copies that default over every stored value of those strings.
 */
using Core.Db;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20211116115215_FixCustomString_Tag")]
	public partial class FixCustomString_Tag : Migration
	{
		/// <summary>
		/// Names absent from CustomStringNames are not inserted; those rows are simply skipped.
		/// </summary>
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The second UPDATE reads n.DefaultValue, so it must run after the first, and it
			// replaces any customized value for these names.
			migrationBuilder.Sql(@"
			   DECLARE @stringsToUpdate TABLE
				(
				  csname nvarchar(255),
				  csvalue nvarchar(max)
				)
 
				INSERT INTO @stringsToUpdate (csname , csvalue)
				SELECT  'TAGS.VIEW.ORG', 'View organization tags'
				    union all
				SELECT 'TAGS.ATTACH.ORG','Attach organization tags'
				    union all
				SELECT 'TAGS.DETACH.ORG','Detach organization tags'
				
				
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
		/// Rollback changes nothing, because the previous texts are not saved anywhere.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{

		}

	}
}
