/*
 * Registers an EF Core migration for TrackerContext that sets the display label of the
 * CheckinNotes organization field with entity type 1 to 'ITEM.CHECKINNOTES'. Down is empty, so a
 * rollback keeps the new label.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20220912054116_OrganizationFiledCheckInNoteUpdate")]
    public partial class OrganizationFiledCheckInNoteUpdate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The IF EXISTS guard means databases without this row are left unchanged and the
            // migration still succeeds. The UPDATE repeats the same filter.
            migrationBuilder.Sql(@" 
                                    IF EXISTS
                                    (
                                        select * from dbo.OrganizationFields where EntityType = 1 AND [Name] = 'CheckinNotes'
                                    )
                                    BEGIN
                                       update dbo.OrganizationFields set DisplayName = 'ITEM.CHECKINNOTES' 
										where EntityType = 1 AND [Name] = 'CheckinNotes'
                                    END;
                                ");
        }


        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            
        }
    }
}
