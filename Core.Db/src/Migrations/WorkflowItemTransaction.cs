/*
 * Migration that seeds two custom strings by name and default text, adding only the missing names
 * and then filling in values per language template.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations {
    [DbContext(typeof(TrackerContext))]
    [Migration("20211020202032_WorkflowItemTransaction")]
    public partial class WorkflowItemTransaction : Migration {
        protected override void Up(MigrationBuilder migrationBuilder) {
            // The right join keeps rows with no match, so a null Id marks a missing name or a name
            // with no values. Such names get one value per language template, via the comma cross
            // join. This covers any such name, not just the two added here.
            migrationBuilder.Sql(@"DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'WORKFLOW.EXECUTE_WHEN_TRANSACTION', 'Item transaction'
                    union all
				SELECT  'GENERAL.UNDISPOSE', 'Undispose'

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
        /// Rolling back removes none of the added names or values.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder) {
        }
    }
}
