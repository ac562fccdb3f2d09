/*
 * Adds a table of secondary actions, each tied to one disposition authorization action, and seeds
 * three rows pointing at action 1. Up builds the table, its foreign key and index, then inserts
 * the seed rows; Down removes all of it by dropping the table.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Core.Db.Models;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230208134158_DispositionAuthorizationSecondaryAction")]
    public partial class DispositionAuthorizationSecondaryAction : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "DispositionAuthorizationSecondaryActions",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    IsDefaultSecondaryAction = table.Column<bool>(type: "bit", nullable: false),
                    DispositionAuthorizationActionId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DispositionAuthorizationSecondaryActions", x => x.Id);
                    // Cascade delete means removing a parent action also deletes its secondary
                    // actions.
                    table.ForeignKey(
                        name: "FK_DispositionAuthorizationSecondaryActions_DispositionAuthorizationActions_DispositionAuthorizationActionId",
                        column: x => x.DispositionAuthorizationActionId,
                        principalTable: "DispositionAuthorizationActions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Indexes the foreign key column so lookups of secondary actions by parent action do
            // not scan the table.
            migrationBuilder.CreateIndex(
                name: "IX_DispositionAuthorizationSecondaryActions_DispositionAuthorizationActionId",
                table: "DispositionAuthorizationSecondaryActions",
                column: "DispositionAuthorizationActionId");

            // Each insert runs only if no row with that name exists, so running the script again
            // adds no duplicates. The INSERT has no column list, so values map by column order,
            // skipping the identity Id: Name, then IsDefaultSecondaryAction ('true' converts to
            // bit 1), then DispositionAuthorizationActionId = 1. A row with Id 1 must already
            // exist in DispositionAuthorizationActions, or the foreign key rejects the insert.
            migrationBuilder.Sql(@" 
                  IF NOT EXISTS (Select * from dbo.DispositionAuthorizationSecondaryActions where [Name] = 'Approve for Release')
                     BEGIN
                        INSERT INTO DBO.DispositionAuthorizationSecondaryActions	
                               SELECT  'Approve for Release', 'true',1
                     END
                     			
                     IF NOT EXISTS (Select * from dbo.DispositionAuthorizationSecondaryActions where [Name] = 'To Owner')
                     BEGIN
                        INSERT INTO DBO.DispositionAuthorizationSecondaryActions	
                                    SELECT  'To Owner', 'true',1
                     END
                     
                     IF NOT EXISTS (Select * from dbo.DispositionAuthorizationSecondaryActions where [Name] = 'To Other Agency')
                     BEGIN
                        INSERT INTO DBO.DispositionAuthorizationSecondaryActions	
                                    SELECT  'To Other Agency', 'true',1
                     END
			");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its seeded rows, its index and its foreign key.
            migrationBuilder.DropTable(
                name: "DispositionAuthorizationSecondaryActions");
        }
    }
}
