/*
 * Registers an EF Core migration that calls the AddTranslation stored procedure three times, each
 * with a settings key and its English text, while rolling back does nothing.
 */
#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230630121230_AddSupervisorsSettingCustomString")]
    public partial class AddSupervisorsSettingCustomString : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
	       
            // The SQL Server provider splits this script into separate batches at each GO line;
            // passing false keeps the batches inside the migration's transaction.
            migrationBuilder.Sql(@"		    
                EXEC AddTranslation 'ORGS.SETTINGS.TASK_ESC_AND_USER_SUPERVISORS_CONTROL', 'Task Escalation and User Supervisors Control' 
                GO
                EXEC AddTranslation 'ORGS.SETTINGS.ALLOW_TASK_ESC_AND_USER_SUPERVISORS', 'Allow Task Escalation and adding User Supervisors'
                GO
                EXEC AddTranslation 'ORGS.SETTINGS.ALLOW_TASK_ESC_AND_USER_SUPERVISORS.MESSAGE', 'Task will be escalated to supervisor if user has supervisor, otherwise it remains assigned to the same user/user group after being escalated.'
                GO
			", false);
        }

        /// <summary>
        /// Left empty, so reverting this migration keeps the three translations in the database.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
