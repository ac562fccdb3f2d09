/*
 * Entity Framework Core migration that renames two MediaEmailCollectionCoCs columns, VerifyOn to
 * VerificationDate and IsVerify to IsVerified; Down restores the old names.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220107172644_UPDATE-MEDIAEMAIL")]
    public partial class UPDATEMEDIAEMAIL : Migration
    {
        /// <summary>
        /// A rename keeps each column's type and stored values, so no data has to be copied.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.RenameColumn(
               table: "MediaEmailCollectionCoCs",
               name: "VerifyOn",
               newName: "VerificationDate"
           );

            migrationBuilder.RenameColumn(
               table: "MediaEmailCollectionCoCs",
               name: "IsVerify",
               newName: "IsVerified"
           );
        }

        /// <summary>
        /// Undoes Up by renaming back, using the new names as the sources because Up has already
        /// applied them.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.RenameColumn(
                table: "MediaEmailCollectionCoCs",
                name: "VerificationDate",
                newName: "VerifyOn"
            );

            migrationBuilder.RenameColumn(
                table: "MediaEmailCollectionCoCs",
                name: "IsVerified",
                newName: "IsVerify"
            );

        }
    }
}
