/*
 * EF Core migration that makes the Locations table's Barcode GUID column non-nullable and gives it
 * a default generated by the database.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211015154022_location-barcode-sync")]
    public partial class locationbarcodesync : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SQL Server evaluates newsequentialid() for each inserted row that supplies no
            // Barcode, so new rows get a value without the application setting one.
            migrationBuilder.AlterColumn<Guid>(
                name: "Barcode",
                table: "Locations",
                nullable: false,
                defaultValueSql: "newsequentialid()");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
