/*
 * Updates the stored default text of one custom string and copies it into every saved value of
 * that string, as a migration that runs raw SQL.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations {
    [DbContext( typeof( TrackerContext ) )]
    [Migration( "20211110213229_fix-tag-group-translations" )]
    public partial class fixtaggrouptranslations : Migration {

        protected override void Up( MigrationBuilder migrationBuilder ) {
            // The name update runs first because the second statement copies n.DefaultValue, so it
            // picks up the new text and overwrites any existing value for that name; if no
            // CustomStringNames row matches, both statements change nothing.
            migrationBuilder.Sql( @"
			   DECLARE @stringsToUpdate TABLE
				(
				  csname nvarchar(255),
				  csvalue nvarchar(max)
				)
 
				INSERT INTO @stringsToUpdate (csname , csvalue)
				SELECT  'TAG_GROUPS.TAGS.ADD_NOTE', 'You can create tags in the box below, one tag name per line. These tags will be assigned to the new Tag Group, and will only be available to the group members.'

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

			" );
        }

        /// <summary>
        /// Left empty, so rolling back does not restore the previous text.
        /// </summary>
        protected override void Down( MigrationBuilder migrationBuilder ) {

        }
    }
}
