using Core.Db;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230420134927_UpdateTransferTable")]
    public partial class UpdateTransferTable : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_dbo.Transfers_dbo.AspNetUsers_TransferredFromId",
                table: "Transfers");

            migrationBuilder.RenameColumn(
                name: "TransferredFromId",
                table: "Transfers",
                newName: "TransferredById");

            migrationBuilder.RenameIndex(
                name: "IX_TransferredFromId",
                table: "Transfers",
                newName: "IX_TransferredById");

            migrationBuilder.AddColumn<long>(
                name: "TransferredFromId",
                table: "Transfers",
                type: "bigint",
                nullable: false,
                defaultValue: 0L);

            migrationBuilder.AddColumn<string>(
                name: "TransferredFromName",
                table: "Transfers",
                type: "nvarchar(450)",
                nullable: true);

            migrationBuilder.AddForeignKey(
                name: "FK_Transfers_AspNetUsers_TransferredById",
                table: "Transfers",
                column: "TransferredById",
                principalTable: "AspNetUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.NoAction);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_Transfers_AspNetUsers_TransferredById",
                table: "Transfers");

            migrationBuilder.DropColumn(
                name: "TransferredFromName",
                table: "Transfers");

            migrationBuilder.DropColumn(
                name: "TransferredFromId",
                table: "Transfers");

            migrationBuilder.RenameIndex(
                name: "IX_TransferredById",
                table: "Transfers",
                newName: "IX_TransferredFromId");

            migrationBuilder.RenameColumn(
                name: "TransferredById",
                table: "Transfers",
                newName: "TransferredFromId");

            migrationBuilder.AddForeignKey(
                name: "FK_dbo.Transfers_dbo.AspNetUsers_TransferredFromId",
                table: "Transfers",
                column: "TransferredFromId",
                principalTable: "AspNetUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.NoAction);
        }
    }
}
