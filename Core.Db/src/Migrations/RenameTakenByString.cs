/*
 * Replaces the default text of two custom-string keys and overwrites every stored value for those
 * keys with the new default. Each key runs in its own SQL batch using the same two-step pattern.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210902234410_RenameTakenByString")]
    public partial class RenameTakenByString : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The names table is updated before the values table because the second UPDATE copies
            // n.DefaultValue, so it must already hold the new text. Name is joined on itself, so
            // only DefaultValue changes. A missing key updates no rows.
            migrationBuilder.Sql(@"
			   DECLARE @stringsToUpdate TABLE
				(
				  csname nvarchar(255),
				  csvalue nvarchar(max)
				)
 
				INSERT INTO @stringsToUpdate (csname , csvalue)
				SELECT  'ITEMS.ADD.CHECK_OUT.TAKEN_FROM', 'Checked Out By'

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

            // Same pattern as above, for 'ITEMS.CHECK_OUT.TAKEN_BY'. Any per-tenant overrides of
            // this string are replaced by 'Checked Out To'.
            migrationBuilder.Sql(@"
			   DECLARE @stringsToUpdate TABLE
				(
				  csname nvarchar(255),
				  csvalue nvarchar(max)
				)
 
				INSERT INTO @stringsToUpdate (csname , csvalue)
				SELECT  'ITEMS.CHECK_OUT.TAKEN_BY', 'Checked Out To'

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
        /// Rolling back makes no change, so the new texts stay in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }
    }
}
