/*
 * EF Core migration that registers one translation for task template actions by running raw SQL
 * against the database.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230509203614_task-action-missing-translation")]
    public partial class taskactionmissingtranslation : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Calls the AddTranslation stored procedure with a key and display text, so that
            // procedure must already exist when this runs.
            migrationBuilder.Sql(@"
                EXEC AddTranslation 'TASK_TEMPLATE.ACTIONS', 'Task Actions'
            ");
        }

        /// <summary>
        /// Empty, so rolling back leaves the translation in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
