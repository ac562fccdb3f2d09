/*
 * Entity Framework Core migration that adds a required DueDate column to the Tsks table and
 * removes it again on rollback.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using System;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211019133543_duedate")]
    public partial class duedate : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so existing rows need a default;
            // DateTime.Now.AddDays(14) is evaluated once when Up runs, giving every existing row
            // the same fixed moment.
            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "DueDate",
                table: "Tsks",
                type: "datetimeoffset",
                nullable: false,
                defaultValue: DateTime.Now.AddDays(14));
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reverses Up, and any stored due dates are lost.
            migrationBuilder.DropColumn(
                name: "DueDate",
                table: "Tsks");
        }
    }
}
