using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    public partial class AddedNoteHistory : Migration
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "NoteHistoryCases"
                );

            migrationBuilder.DropTable(
                name: "NoteHistoryItems"
                );

            migrationBuilder.DropTable(
                name: "NoteHistoryPersons"
                );

            migrationBuilder.DropTable(
                name: "NoteHistoryTasks"
                );

            migrationBuilder.DropColumn(
                name: "DeleteDate",
                table: "NoteTasks"
                );

            migrationBuilder.DropColumn(
                name: "DeleteDate",
                table: "NotePersons"
                );

            migrationBuilder.DropColumn(
                name: "DeleteDate",
                table: "NoteItems"
                );

            migrationBuilder.DropColumn(
                name: "DeleteDate",
                table: "NoteCases"
                );

            migrationBuilder.Sql($@"
                ALTER VIEW [dbo].[NotesView]
                AS
                (
                    SELECT n.*, o.OrganizationId FROM 
                    (
                        SELECT Id, Text, Date, EntityId, UserId, OfficeId, NoteCategoryId, 0 NoteType
                        FROM NoteCases

                        UNION

                        SELECT Id, Text, Date, EntityId, UserId, OfficeId, NoteCategoryId, 1 NoteType
                        FROM NoteItems

                        UNION

                        SELECT Id, Text, Date, EntityId, UserId, OfficeId, NoteCategoryId, 2 NoteType
                        FROM NotePersons
                    ) n
                    JOIN Offices o
                    ON n.OfficeId = o.Id
                )
                ");
        }
    }
}
