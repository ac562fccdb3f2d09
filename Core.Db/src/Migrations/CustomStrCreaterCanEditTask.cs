/*
 * Adds one custom string name with its default text through raw SQL, then gives language values to
 * names that have none. Only Up changes data.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220121103537_CustomStrCreaterCanEditTask")]
    public partial class CustomStrCreaterCanEditTask : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The right join with the n.Id null filter inserts the name only when absent. The
            // second insert crosses names with LanguageTemplates, so a name with no value in any
            // language gets one row per template, holding its default text.
            migrationBuilder.Sql(@"
				  DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'TASK.TOOLTIP.CREATOR.CAN.EDIT', 'Due Date can be edited only by the Task creator '
				 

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
        /// Rolling back keeps the inserted rows.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
