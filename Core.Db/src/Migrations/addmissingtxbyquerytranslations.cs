/*
 * Entity Framework Core migration that, when applied, runs the AddTranslation stored procedure
 * through raw SQL, once for each key and display-text pair.
 */
using Core.Db;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230601213431_add-missing-tx-by-query-translations")]
    public partial class addmissingtxbyquerytranslations : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.Sql(@"
                EXEC AddTranslation 'TRANSACTION.BY.QUERY', 'Transaction By Query'
            ");
            migrationBuilder.Sql(@"
                EXEC AddTranslation 'TRANSACTION.BY.QUERY_JOBS', 'Transaction By Query Jobs'
            ");
        }

        /// <summary>
        /// Rolling back runs no SQL, so whatever AddTranslation wrote stays in the database.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
