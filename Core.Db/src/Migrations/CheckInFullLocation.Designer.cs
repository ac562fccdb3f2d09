using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210628105035_CheckInFullLocation")]
    public partial class CheckInFullLocation : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "LocationFullPath",
                table: "CheckInsHistory",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "LocationFullPath",
                table: "CheckIns",
                nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "LocationFullPath",
                table: "CheckInsHistory");

            migrationBuilder.DropColumn(
                name: "LocationFullPath",
                table: "CheckIns");
        }
    }
}
