/*
 * Adds two translation entries when the database migrates up, by calling the AddTranslation stored
 * procedure through raw SQL; rolling back changes nothing.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230615121418_NotesTaskByTheSystemCustomString")]
    public partial class NotesTaskByTheSystemCustomString : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
                  // The SQL Server provider splits this script into separate batches at each GO
                  // line, and these run inside the migration's transaction.
                  migrationBuilder.Sql(@"		    
                EXEC AddTranslation 'TASK.TEXT.SOURCE.SYSTEM', 'Created by the system' 
                GO     
                EXEC AddTranslation 'TASK.ESCALATED.DUE.DATE.PASSED', 'Due Date has passed' 
                GO             
			", suppressTransaction: false);
        }

        /// <summary>
        /// Left empty, so reverting this migration keeps both translations.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
