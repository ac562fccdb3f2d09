/*
 * Schema migration that adds a nullable integer Source_Id column to both NoteTasks and
 * NoteHistoryTasks, and whose Down step drops both columns again.
 */
using Core.Db;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230615055327_NoteTasksSourceId")]
    public partial class NoteTasksSourceId : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so rows that already exist just get null here and no default value has to
            // be supplied.
            migrationBuilder.AddColumn<int>(
                name: "Source_Id",
                table: "NoteTasks",
                type: "int",
                nullable: true);

            // Same name, type and nullability as the NoteTasks column.
            migrationBuilder.AddColumn<int>(
                name: "Source_Id",
                table: "NoteHistoryTasks",
                type: "int",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back deletes any Source_Id values already stored.
            migrationBuilder.DropColumn(
                name: "Source_Id",
                table: "NoteTasks");

            migrationBuilder.DropColumn(
                name: "Source_Id",
                table: "NoteHistoryTasks");
        }
    }
}
