/*
 * An EF Core migration that moves the 'Approve for Release' entry out of the secondary disposition
 * authorization actions table and into the primary actions table as an active row, using raw SQL
 * instead of model changes.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230703195954_move-approve-for-release")]
    public partial class moveapproveforrelease : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Deletes the secondary row first, then inserts into the primary table only when no
            // row with that name exists, so running the script again adds no duplicate; passing
            // false keeps the script inside the migration's transaction.
            migrationBuilder.Sql(
            @"

                    DECLARE @approveForRelease VARCHAR(100) = 'Approve for Release';


                    DELETE FROM 
                        dbo.[DispositionAuthorizationSecondaryActions ]
                    WHERE 
                        [Name] = @approveForRelease;


                    IF NOT EXISTS ( SELECT
                                        * 
                                    FROM
                                        dbo.[DispositionAuthorizationActions] 
                                    WHERE 
                                        [Name] = @approveForRelease)
                    BEGIN
                        INSERT INTO 
                            dbo.[DispositionAuthorizationActions] ([Name], [Active])
                        VALUES 
                            (@approveForRelease, 1)
                    END                    
			",
            false);
        }

        /// <summary>
        /// Empty, so reverting this migration changes no data.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
