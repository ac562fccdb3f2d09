/*
 * Entity Framework Core migration that, when applied, calls the AddTranslation stored procedure to
 * register one translation key with its display text.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230713061702_ActionDisableEscalatedTask")]
    public partial class ActionDisableEscalatedTask : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The trailing GO is a batch separator, which the SQL Server migrations provider
            // splits on instead of sending it to the server.
            migrationBuilder.Sql(@"		    
                EXEC AddTranslation 'TASK.ESCALATED.ACTION.DISABLED', 'Action disabled for escalated tasks' 
                GO                
			");
        }

        /// <summary>
        /// Rolling back runs nothing, so the inserted translation stays.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
           
        }
    }
}
