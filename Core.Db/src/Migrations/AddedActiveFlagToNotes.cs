/*
 * Entity Framework Core migration that replaces the nullable DeleteDate soft-delete marker on the
 * note tables with a non-null Active bit, and rebuilds NotesView to expose it. Up adds Active,
 * defaulting to true, to four note tables and four history tables. It then sets Active to 0 on
 * each note whose DeleteDate was set, drops DeleteDate and rewrites the view. Down drops Active,
 * re-adds an empty nullable DeleteDate and points the view back at it. Within each method the
 * steps depend on their order, because the SQL reads columns that must still exist.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210927092717_AddedActiveFlagToNotes")]
    public partial class AddedActiveFlagToNotes : Migration
    {
        /// <summary>
        /// Runs in order: add columns, copy the soft-delete state, drop the old columns, then alter
        /// the view that reads them.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is non-null with defaultValue true, every row that already exists
            // is filled with 1 when the column is added, so the later UPDATE only needs to clear
            // the deleted ones.
            migrationBuilder.AddColumn<bool>(
                name: "Active",
                table: "NoteTasks",
                type: "bit",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "Active",
                table: "NotePersons",
                type: "bit",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "Active",
                table: "NoteItems",
                type: "bit",
                nullable: false,
                defaultValue: true);

            // The history tables get the column too, but no UPDATE below touches them, so all of
            // their existing rows stay at the default of true.
            migrationBuilder.AddColumn<bool>(
                name: "Active",
                table: "NoteHistoryTasks",
                type: "bit",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "Active",
                table: "NoteHistoryPersons",
                type: "bit",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "Active",
                table: "NoteHistoryItems",
                type: "bit",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "Active",
                table: "NoteHistoryCases",
                type: "bit",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "Active",
                table: "NoteCases",
                type: "bit",
                nullable: false,
                defaultValue: true);

            // Notes that had a DeleteDate become inactive before DeleteDate is dropped.
            migrationBuilder.Sql("UPDATE NoteTasks SET Active = 0 WHERE DeleteDate IS NOT NULL");
            migrationBuilder.Sql("UPDATE NotePersons SET Active = 0 WHERE DeleteDate IS NOT NULL");
            migrationBuilder.Sql("UPDATE NoteItems SET Active = 0 WHERE DeleteDate IS NOT NULL");
            migrationBuilder.Sql("UPDATE NoteCases SET Active = 0 WHERE DeleteDate IS NOT NULL");

            // These drops must follow the UPDATE statements; a NoteCases row whose DeleteDate was
            // set ends with Active = 0 only because the UPDATE read it while it still existed.
            migrationBuilder.DropColumn(
                name: "DeleteDate",
                table: "NoteTasks");

            migrationBuilder.DropColumn(
                name: "DeleteDate",
                table: "NotePersons");

            migrationBuilder.DropColumn(
                name: "DeleteDate",
                table: "NoteItems");

            migrationBuilder.DropColumn(
                name: "DeleteDate",
                table: "NoteCases");

            // SQL Server requires ALTER VIEW to be the first statement in its batch, and EXEC runs
            // it as a batch of its own. NoteType tags the source table (0 cases, 1 items, 2
            // persons). UNION also removes rows that are exact duplicates. The inner join to
            // Offices leaves out notes whose OfficeId matches no office.
            migrationBuilder.Sql(@"EXEC('
                ALTER VIEW [dbo].[NotesView]
                AS
                (
                    SELECT n.*, o.OrganizationId FROM 
                    (
                        SELECT Id, Text, Date, Active, EntityId, UserId, OfficeId, NoteCategoryId, 0 NoteType
                        FROM NoteCases

                        UNION

                        SELECT Id, Text, Date, Active, EntityId, UserId, OfficeId, NoteCategoryId, 1 NoteType
                        FROM NoteItems

                        UNION

                        SELECT Id, Text, Date, Active, EntityId, UserId, OfficeId, NoteCategoryId, 2 NoteType
                        FROM NotePersons
                    ) n
                    JOIN Offices o
                    ON n.OfficeId = o.Id
                )')
                ");
        }

        /// <summary>
        /// Reverses the schema only: the Active values are dropped and not copied back, so notes
        /// that were inactive return with a null DeleteDate.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "Active",
                table: "NoteTasks");

            migrationBuilder.DropColumn(
                name: "Active",
                table: "NotePersons");

            migrationBuilder.DropColumn(
                name: "Active",
                table: "NoteItems");

            migrationBuilder.DropColumn(
                name: "Active",
                table: "NoteHistoryTasks");

            migrationBuilder.DropColumn(
                name: "Active",
                table: "NoteHistoryPersons");

            migrationBuilder.DropColumn(
                name: "Active",
                table: "NoteHistoryItems");

            migrationBuilder.DropColumn(
                name: "Active",
                table: "NoteHistoryCases");

            migrationBuilder.DropColumn(
                name: "Active",
                table: "NoteCases");

            // Re-added as nullable with no default, so every existing row gets null.
            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "DeleteDate",
                table: "NoteTasks",
                type: "datetimeoffset",
                nullable: true);

            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "DeleteDate",
                table: "NotePersons",
                type: "datetimeoffset",
                nullable: true);

            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "DeleteDate",
                table: "NoteItems",
                type: "datetimeoffset",
                nullable: true);

            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "DeleteDate",
                table: "NoteCases",
                type: "datetimeoffset",
                nullable: true);

            // Must run after DeleteDate is re-added to NoteCases, NoteItems and NotePersons, since
            // the view selects that column from each of them in place of Active.
            migrationBuilder.Sql(@"
                ALTER VIEW [dbo].[NotesView]
                AS
                (
                    SELECT n.*, o.OrganizationId FROM 
                    (
                        SELECT Id, Text, Date, DeleteDate, EntityId, UserId, OfficeId, NoteCategoryId, 0 NoteType
                        FROM NoteCases

                        UNION

                        SELECT Id, Text, Date, DeleteDate, EntityId, UserId, OfficeId, NoteCategoryId, 1 NoteType
                        FROM NoteItems

                        UNION

                        SELECT Id, Text, Date, DeleteDate, EntityId, UserId, OfficeId, NoteCategoryId, 2 NoteType
                        FROM NotePersons
                    ) n
                    JOIN Offices o
                    ON n.OfficeId = o.Id
                )
                ");
        }
    }
}
