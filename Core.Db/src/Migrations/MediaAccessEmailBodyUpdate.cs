/*
 * Replaces the stored text of one named email body in the database, setting both the name's
 * default and every stored value for it to the same markup. Up runs one raw SQL batch; Down does
 * nothing.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220329161004_MediaAccessEmailBodyUpdate")]
    public partial class MediaAccessEmailBodyUpdate : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The markup keeps the {0} to {3} placeholders as literal text. Values are matched
            // through the name's Id, so if no name row exists the subquery yields NULL and no
            // value rows change.
            migrationBuilder.Sql(@"
                DECLARE @stringName  nvarchar(255) = 'EMAIL.MEDIA_EMAIL.BODY';
                DECLARE @stringValue nvarchar(max) = '<h1>MEDIA ACCESS GRANTED</h1>                   You have been granted access to one or more media files{0}from {1}. This access will expire after {2}.                   <br>Accessing this file will also be recorded. Please comply with all agency rules for accessing this file.<ul>{3}</ul>                     <br>                     <br>  Thanks,                     <br>                     <br>                     The SAFE team!';

                UPDATE CustomStringNames
                   SET DefaultValue = @stringValue
                 WHERE Name = @stringName;

                UPDATE CustomStringValues
                   SET Value = @stringValue
                 WHERE CustomStringNameId = (SELECT n.Id FROM CustomStringNames n WHERE n.Name = @stringName);
			");
        }

        /// <summary>
        /// With no steps here, rolling back leaves the new body text in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }
    }
}
