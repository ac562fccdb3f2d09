/*
 * Entity Framework Core migration that adds one translation entry: the key for the media access
 * expiry setting's validation message, with its English text, stored by running raw SQL during the
 * Up step.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230621174549_customStringMediaExpiraryMessage")]
    public partial class customStringMediaExpiraryMessage : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Calls the database's AddTranslation stored procedure with the translation key first
            // and the displayed message second.
            migrationBuilder.Sql(@"
                EXEC AddTranslation 'ORGS.SETTINGS.MEDIA_ACCESS.EXPIRY_MESSAGE', 'Media Access Expiry must be minimum of 1 minute!'
            ");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
