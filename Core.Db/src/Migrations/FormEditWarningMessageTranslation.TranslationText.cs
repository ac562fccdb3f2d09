/*
 * Adds a warning message about form edits to the translation tables when the migration's Up runs.
 * It first inserts one Translation row with Id t14, then one TranslationText row per language
 * ("en" and "sp") that refers back to that Id. Both timestamps are taken from DateTime.UtcNow when
 * Up runs.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20210917220643_FormEditWarningMessageTranslation")]
    public partial class FormEditWarningMessageTranslation : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The parent row goes in first, so the Id t14 already exists when the text rows below
            // refer to it.
            migrationBuilder.InsertData(
                table: "Translation",
                columns: new[] { "Id", "When_Created" },
                values: new object[] { "t14", DateTime.UtcNow }
            );

            // Each inner row holds four values, matching the four columns in order, so both rows
            // share TranslationId t14.
            migrationBuilder.InsertData(
                table: "TranslationText",
                columns: new[] { "TranslationId", "LanguageAbbreviation", "Value", "When_PreviousUpdate" },
                values: new object[,]
                {
                    { "t14", "en", "When you edit/save this form, the info you entered can be changed or updated by someone else. If you would like to update your changes you can take a screenshot of this page. However even with a screenshot it is not guaranteed that you will be able to overwrite the changes made by someone else.", DateTime.UtcNow },
                    { "t14", "sp", "Cuando edite / guarde este formulario, la información que ingresó puede ser cambiada o actualizada por otra persona. Si desea actualizar sus cambios, puede tomar una captura de pantalla de esta página. Sin embargo, aunque tome una captura de pantalla, no se garantiza que pueda sobrescribir los cambios realizados por otra persona.", DateTime.UtcNow },
                }
            );
        }
    }
}
