/*
 * Lets one commander lead several units or divisions: Up swaps the unique CommanderId indexes on
 * Units and Divisions for plain ones and deletes the custom strings for four error keys, while
 * Down puts back the unique, null-filtered indexes.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Core.Db;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20221007180438_RemoveCommanderUniqueRestriction")]
    public partial class RemoveCommanderUniqueRestriction : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each index is dropped before it is recreated under the same name, which must be free
            // for the new index.
            migrationBuilder.DropIndex(
                name: "IX_Units_CommanderId",
                table: "Units");

            migrationBuilder.DropIndex(
                name: "IX_Divisions_CommanderId",
                table: "Divisions");

            migrationBuilder.CreateIndex(
                name: "IX_Units_CommanderId",
                table: "Units",
                column: "CommanderId");

            migrationBuilder.CreateIndex(
                name: "IX_Divisions_CommanderId",
                table: "Divisions",
                column: "CommanderId");


            // Each name carries its own single quotes, so String.Join yields a ready SQL list such
            // as 'A','B'.
            var customStringNames = new[] {
                "'DIVISION.ERROR.NEW_COMMANDER_IS_DIVISION_COMMANDER'",
                "'UNIT.ERROR.NEW_COMMANDER_IS_DIVISION_COMMANDER'",
                "'USER.ERROR.CANNOT_CHANGE_DIVISION_OF_DIVISION_COMMANDER'",
                "'USER.ERROR.CANNOT_CHANGE_UNIT_OF_UNIT_COMMANDER'"
            };
            // Values go first, so no value row is left pointing at a name id that is deleted next.
            migrationBuilder.Sql($@"
                delete from CustomStringValues where CustomStringNameId in (select id from CustomStringNames where name in ({String.Join(",", customStringNames)}));
                delete from CustomstringNames where id in (select id from CustomStringNames where name in ({String.Join(",", customStringNames)}));
            ");
        }


        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_Units_CommanderId",
                table: "Units");

            migrationBuilder.DropIndex(
                name: "IX_Divisions_CommanderId",
                table: "Divisions");

            // The filter lets any number of rows have no commander, while each non-null
            // CommanderId may appear only once; creation fails if two rows already share a
            // commander.
            migrationBuilder.CreateIndex(
                name: "IX_Units_CommanderId",
                table: "Units",
                column: "CommanderId",
                unique: true,
                filter: "[CommanderId] IS NOT NULL");

            migrationBuilder.CreateIndex(
                name: "IX_Divisions_CommanderId",
                table: "Divisions",
                column: "CommanderId",
                unique: true,
                filter: "[CommanderId] IS NOT NULL");
        }
    }
}
