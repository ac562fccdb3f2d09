/*
 * Entity Framework Core migration that adds one translation entry, the message for an already
 * existing task sub type, by running raw SQL; reverting it changes nothing.
 */
using Core.Db;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230427133550_translation-sub-type-exists")]
    public partial class translationsubtypeexists : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Relies on a stored procedure named AddTranslation being present in the database,
            // passing the translation key and its text as two positional arguments.
            migrationBuilder.Sql(
            @"
                EXEC AddTranslation 'TSK.ERROR.SUB_TYPE_EXISTS', 'Task Sub Type already exists'
            ");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
