/*
 * EF Core migration that seeds localizable strings for task escalation and reassignment into the
 * custom string tables through a single raw SQL batch. Up first adds any missing string names with
 * their default text, then creates per-template values from those defaults. Both inserts skip rows
 * that already exist, so existing names and values are left untouched.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;

namespace Core.Db.Migrations
{
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(TrackerContext))]
    [Migration("20221208154744_TaskEscalation")]
    public partial class TaskEscalation : Migration
    {
        /// <summary>
        /// Runs one SQL batch, so the name insert always completes before the value insert reads
        /// CustomStringNames.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The first insert right-joins the table variable to CustomStringNames and keeps only
            // keys with no match, so a key that is already present is neither duplicated nor
            // overwritten. The second insert cross-joins every name that has no value row at all
            // with every LanguageTemplates row, not just the new names. For example, a name with
            // no values and three templates gets three rows, each holding its DefaultValue. A name
            // with a value in even one template gets nothing.
            migrationBuilder.Sql(@"
                DECLARE @stringsToAdd TABLE(csname nvarchar(255), csvalue nvarchar(max))
                    INSERT INTO @stringsToAdd(csname, csvalue)
                        SELECT 'TASK.ESCALATED', 'Escalated'
                            UNION ALL
                        SELECT 'TASK.CHANGE.LOG.ESCALATION', 'Task was Escalated. '
                            UNION ALL
                        SELECT 'TASK.CHANGE.LOG.ESCALATION_NEW_USERS', '{0} added to Users List. '
                            UNION ALL
                        SELECT 'TASK.CHANGE.LOG.ESCALATION_NEW_GROUPS', '{0} added to User GroupsList. '
                            UNION ALL
                        SELECT 'TASK.ESCALATION.REASSIGN', 'Reassign Task'
                            UNION ALL
                        SELECT 'TASK.ESCALATION_REASSIGNMENT.TITLE', 'Reassigned Task #{{number}} - {{title}}'
                            UNION ALL
                        SELECT 'TASK.ESCALATION.REASSIGN_FROM', 'Reassigned From'
                            UNION ALL
                        SELECT 'TASK.ESCALATION.REASSIGN_TO', 'Reassigned To'
                            UNION ALL
                        SELECT 'TASK.ESCALATION.OLD_DUE_DATE', 'Old Due Date'
                            UNION ALL
                        SELECT 'TASK.ESCALATION.NEW_DUE_DATE', 'New Due Date'
                            UNION ALL
                        SELECT 'TASK.ESCALATION.REASSIGN_REASON', 'Reason For Reassignment'
                            UNION ALL
                        SELECT 'TASKS.CHANGE.LOG.REASSIGN', 'Task was Reassigned and Opened. '
                             UNION ALL
                        SELECT 'TASKS.CHANGE.LOG.REASSIGNED_USERS', 'Users List: {0}. '
                            UNION ALL
                        SELECT 'TASKS.CHANGE.LOG.REASSIGNED_USER_GROUPS', 'User Groups List: {0}. '
                            UNION ALL
                        SELECT 'TASKS.CHANGE.LOG.REASSIGN_REASON', 'Reason for Reassignment: {0}. '
						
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

        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
