/*
 * Applying this EF Core migration runs six raw SQL statements, each executing the `AddTranslation`
 * stored procedure with a dotted translation key and its English display text for item-splitting
 * and organisation-settings labels. `Down` is empty, so rolling back leaves these entries in
 * place.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(TrackerContext))]
    [Migration("20230530203117_splitting-translations")]
    /// <inheritdoc />
    public partial class splittingtranslations : Microsoft.EntityFrameworkCore.Migrations.Migration {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder) {
            // Each key is added in its own `Sql` call, so every `EXEC` is issued as a separate
            // statement.
            migrationBuilder.Sql(@"
                EXEC AddTranslation 'ITEM_SPLITTING.HEADER', 'Item Splitting'
            ");

            migrationBuilder.Sql(@"
                EXEC AddTranslation 'ITEM_SPLITTING.ITEM_VALUE', 'Source/Target Item Value'
            ");

            // This key sits under `GENERAL` rather than an item-splitting or settings prefix.
            migrationBuilder.Sql(@"
                EXEC AddTranslation 'GENERAL.INVALID', 'Invalid!'
            ");

            migrationBuilder.Sql(@"
                EXEC AddTranslation 'ORGS.SETTINGS.SELECT_A_FIELD', 'Select a Field'
            ");

            migrationBuilder.Sql(@"
                EXEC AddTranslation 'ORGS.SETTINGS.DELETE_FORM', 'Delete this Form'
            ");

            migrationBuilder.Sql(@"
                EXEC AddTranslation 'ORGS.SETTINGS.ITEM_SPLIT_CONFIGURATION', 'Item Split Configuration'
            ");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder) {

        }
    }
}
