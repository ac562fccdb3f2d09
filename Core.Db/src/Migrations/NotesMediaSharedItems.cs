/*
 * Adds per-item sharing records for media and note items and exposes the note-item sharing in
 * NotesView. Each record links one medium or note item to the organization that created it, plus a
 * flag marking the item as forbidden to update. Up creates both tables and their indexes, then
 * redefines the view. The view joins the new NoteSharedItem table, so that table must exist before
 * the view is altered. Down drops both tables and puts back the earlier view definition, which has
 * no sharing columns.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230220165533_NotesMediaSharedItems")]
    public partial class NotesMediaSharedItems : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Id is an identity column starting at 1 and stepping by 1, so rows get their keys
            // from the database rather than from the caller.
            migrationBuilder.CreateTable(
                name: "MediumSharedItem",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    MediumId = table.Column<long>(type: "bigint", nullable: false),
                    ItemCreatingOrgId = table.Column<long>(type: "bigint", nullable: false),
                    IsItemForbiddenToUpdate = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MediumSharedItem", x => x.Id);
                    // With cascade, deleting a medium also deletes its sharing row, so no row is
                    // left pointing at a missing medium.
                    table.ForeignKey(
                        name: "FK_MediumSharedItem_Media_MediumId",
                        column: x => x.MediumId,
                        principalTable: "Media",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting the creating organization also removes every sharing row it
                    // created.
                    table.ForeignKey(
                        name: "FK_MediumSharedItem_Organizations_ItemCreatingOrgId",
                        column: x => x.ItemCreatingOrgId,
                        principalTable: "Organizations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "NoteSharedItem",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    NoteItemId = table.Column<long>(type: "bigint", nullable: false),
                    ItemCreatingOrgId = table.Column<long>(type: "bigint", nullable: false),
                    IsItemForbiddenToUpdate = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NoteSharedItem", x => x.Id);
                    // Deleting a note item also deletes its sharing row.
                    table.ForeignKey(
                        name: "FK_NoteSharedItem_NoteItems_NoteItemId",
                        column: x => x.NoteItemId,
                        principalTable: "NoteItems",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting an organization also removes the note sharing rows it created.
                    table.ForeignKey(
                        name: "FK_NoteSharedItem_Organizations_ItemCreatingOrgId",
                        column: x => x.ItemCreatingOrgId,
                        principalTable: "Organizations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_MediumSharedItem_ItemCreatingOrgId",
                table: "MediumSharedItem",
                column: "ItemCreatingOrgId");

            // Because this index is unique, a medium can have at most one sharing row. Inserting a
            // second row for the same MediumId fails.
            migrationBuilder.CreateIndex(
                name: "IX_MediumSharedItem_MediumId",
                table: "MediumSharedItem",
                column: "MediumId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_NoteSharedItem_ItemCreatingOrgId",
                table: "NoteSharedItem",
                column: "ItemCreatingOrgId");

            // Uniqueness limits each note item to one sharing row. This keeps the view's outer
            // join from producing more than one view row per note item.
            migrationBuilder.CreateIndex(
                name: "IX_NoteSharedItem_NoteItemId",
                table: "NoteSharedItem",
                column: "NoteItemId",
                unique: true);

            // ALTER VIEW must be the only statement in its batch, so it is run through EXEC as its
            // own batch. The view only matches sharing rows when NoteType is 1, because Ids from
            // NoteCases, NoteItems and NotePersons can coincide. ISNULL supplies defaults for
            // unshared notes. For example, a NoteItems row with Id 5, an office in organization 3,
            // and a sharing row (creating org 7, flag 1) gives IsForbiddenToUpdate 1 and
            // EntityOrganizationId 7. A NoteCases row with Id 5 gives 0 and 3.
            migrationBuilder.Sql(@"EXEC('
                ALTER VIEW [dbo].[NotesView]
                AS
                (
                    SELECT    n.*, 
		                      o.OrganizationId, 
		                      ISNULL(sn.IsItemForbiddenToUpdate, 0) AS IsForbiddenToUpdate, 
		                      ISNULL(sn.ItemCreatingOrgId, o.OrganizationId) AS EntityOrganizationId
                    FROM	(SELECT Id, Text, Date, EntityId, UserId, OfficeId, NoteCategoryId, Active, 0 AS NoteType
                            FROM	dbo.NoteCases
                            
                            UNION

                            SELECT Id, Text, Date, EntityId, UserId, OfficeId, NoteCategoryId, Active, 1 AS NoteType
                            FROM	dbo.NoteItems

                            UNION

                            SELECT Id, Text, Date, EntityId, UserId, OfficeId, NoteCategoryId, Active, 2 AS NoteType
                            FROM	dbo.NotePersons
                    ) AS n 

		            INNER JOIN	dbo.Offices AS o 
			            ON n.OfficeId = o.Id 
		            LEFT OUTER JOIN	dbo.NoteSharedItem AS sn 
			            ON n.Id = sn.NoteItemId AND n.NoteType = 1
                )')
                ", false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the tables removes their foreign keys and indexes with them.
            migrationBuilder.DropTable(
                name: "MediumSharedItem");

            migrationBuilder.DropTable(
                name: "NoteSharedItem");

            // This restores the view to its earlier form: each note is still joined to its
            // office's OrganizationId, but IsForbiddenToUpdate and EntityOrganizationId are no
            // longer returned.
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
                ", false);
        }
    }
}
