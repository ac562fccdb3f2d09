/*
 * EF Core migration that deletes the custom string name 'MEDIA_EMAIL_VERIFY.BODY.NEW' and all its
 * values.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220322210246_RemoveDuplicateMediaMailTranslationKey")]
    public partial class RemoveDuplicateMediaMailTranslationKey : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Values go first, matched through the name's Id, because deleting the name row first
            // would leave nothing to match them by; false keeps both deletes inside the migration
            // transaction.
            migrationBuilder.Sql(@"
                delete from CustomStringValues where CustomStringNameId in (select Id from CustomStringNames Where Name=N'MEDIA_EMAIL_VERIFY.BODY.NEW')
                delete from CustomStringNames Where Name=N'MEDIA_EMAIL_VERIFY.BODY.NEW'", false);
        }

        /// <summary>
        /// Empty, so reverting does not restore the deleted rows.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
