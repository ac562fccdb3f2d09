/*
 * Adds four translation keys, each with English text, by running the AddTranslation stored
 * procedure once per key when this migration is applied.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230505205701_task-types-missing-translations")]
    public partial class tasktypesmissingtranslations : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Passing false for suppressTransaction keeps each EXEC inside the transaction the
            // migration runs in.
            migrationBuilder.Sql(@"
                EXEC AddTranslation 'TASK.TASK_ACTION.TASK_ACTIONS', 'Task Actions'
            ", false);
            migrationBuilder.Sql(@"
                EXEC AddTranslation 'TASK.TASK_TYPE.IS_ACTION_ALLOWED', 'Action Allowed'
            ", false);
            migrationBuilder.Sql(@"
                EXEC AddTranslation 'TASK.TASK_ACTION_NOT_FOUND', 'Task Action not found'
            ", false);
            migrationBuilder.Sql(@"
                EXEC AddTranslation 'TSK.ERROR.TASK_ACTION_EXISTS', 'Task Action already exists'
            ", false);
        }

        /// <summary>
        /// Empty, so reverting this migration leaves whatever AddTranslation stored in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
