/*
 * Seeds the UserTitles lookup table with nine fixed titles, ids 1 to 9, through raw SQL in Up.
 * Down is empty, so rolling back leaves the rows in place.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Core.Db.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220613133603_UserTitleSeedData")]
    public partial class UserTitleSeedData : Migration
    {
        /// <summary>
        /// Adds each title only if its id is not yet taken, so running it on a database that
        /// already holds some of these rows adds just the missing ones.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // IDENTITY_INSERT must be ON to write explicit Id values into the identity column, and
            // is turned OFF at the end. GO lines split the script into separate batches. A row
            // whose id already exists is left unchanged, even if its name differs.
            migrationBuilder.Sql(@"
                SET IDENTITY_INSERT [dbo].[UserTitles] ON 
                GO
                INSERT [dbo].[UserTitles] ([Id], [Name]) 
                Select 1, N'Police Officer' where NOT Exists (Select 1 FROM Dbo.UserTitles where id = 1)
                GO
                INSERT [dbo].[UserTitles] ([Id], [Name]) 
                Select 2, N'Police Detectives' where NOT Exists (Select 1 FROM Dbo.UserTitles where id = 2)
                GO
                INSERT [dbo].[UserTitles] ([Id], [Name]) 
                Select 3, N'Police Corporal' where NOT Exists (Select 1 FROM Dbo.UserTitles where id = 3)
                GO
                INSERT [dbo].[UserTitles] ([Id], [Name]) 
                Select 4, N'Police Sergent' where NOT Exists (Select 1 FROM Dbo.UserTitles where id = 4)
                GO
                INSERT [dbo].[UserTitles] ([Id], [Name]) 
                Select 5, N'Police Lieutenant' where NOT Exists (Select 1 FROM Dbo.UserTitles where id = 5)
                GO
                INSERT [dbo].[UserTitles] ([Id], [Name]) 
                Select 6, N'Police Captain' where NOT Exists (Select 1 FROM Dbo.UserTitles where id = 6)
                GO
                INSERT [dbo].[UserTitles] ([Id], [Name]) 
                Select 7, N'Deputy Chief' where NOT Exists (Select 1 FROM Dbo.UserTitles where id = 7)
                GO
                INSERT [dbo].[UserTitles] ([Id], [Name]) 
                Select 8, N'Assistant Chief' where NOT Exists (Select 1 FROM Dbo.UserTitles where id = 8)
                GO
                INSERT [dbo].[UserTitles] ([Id], [Name]) 
                Select 9, N'Chief of Police' where NOT Exists (Select 1 FROM Dbo.UserTitles where id = 9)
                GO            
                SET IDENTITY_INSERT [dbo].[UserTitles] OFF
                GO
            ");
        }

        /// <summary>
        /// Deletes nothing, so the nine seeded titles stay after this migration is reverted.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            
        }
    }
}
