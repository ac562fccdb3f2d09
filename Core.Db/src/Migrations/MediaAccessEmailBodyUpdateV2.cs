/*
 * Replaces the media access email body through raw SQL, writing one new text both as the default
 * on the string's name row and over every stored value tied to that name.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(TrackerContext))]
    [Microsoft.EntityFrameworkCore.Migrations.Migration("20220329161004_MediaAccessEmailBodyUpdateV2")]
    public partial class MediaAccessEmailBodyUpdateV2 : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both updates run inside the migration's transaction. If no name row matches, the
            // subquery yields NULL and no value rows change; otherwise any customized values are
            // overwritten.
            migrationBuilder.Sql
            (@"
                DECLARE @stringName  nvarchar(255) = 'EMAIL.MEDIA_EMAIL.BODY';
                DECLARE @stringValue nvarchar(max) = '<h1>MEDIA ACCESS GRANTED</h1>                   You have been granted access from {0} to one or more media files{1} This access will expire after {2}.                   <br>Accessing this file will also be recorded. Please comply with all agency rules for accessing this file.<ul>{3}</ul>                     <br>                     <br>  Thanks,                     <br>                     <br>                     The SAFE team!';

                UPDATE CustomStringNames
                   SET DefaultValue = @stringValue
                 WHERE Name = @stringName;

                UPDATE CustomStringValues
                   SET Value = @stringValue
                 WHERE CustomStringNameId = (SELECT n.Id FROM CustomStringNames n WHERE n.Name = @stringName);
			", suppressTransaction: false);

        }

        /// <summary>
        /// Empty, so rolling back keeps the new text.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
           
        }
    }
}
