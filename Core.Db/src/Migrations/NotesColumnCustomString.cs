/*
 * Applies an Entity Framework Core migration that runs raw SQL, executing AddTranslation twice to
 * add two note-related translation keys with their English text; Down is empty.
 */
using Core.Db.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230626111957_NotesColumnCustomString")]
    public partial class NotesColumnCustomString : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Passing false for suppressTransaction keeps these statements inside the migration's
            // transaction, and the GO lines split the script into separate batches.
            migrationBuilder.Sql(@"
                EXEC AddTranslation 'NOTES.LAST_EDITED_ON', 'Last Edited On'
                GO
                EXEC AddTranslation 'NOTES.LAST_EDITED_BY', 'Last Edited By'
                GO
			", false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
