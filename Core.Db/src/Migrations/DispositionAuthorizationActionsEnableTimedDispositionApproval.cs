/*
 * Registers, as a TrackerContext schema migration, a translation for the dispose-after-date label
 * and makes sure the Timed Disposition Approval action exists and is active.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230720151018_DispositionAuthorizationActionsEnableTimedDispositionApproval")]
    public partial class DispositionAuthorizationActionsEnableTimedDispositionApproval : Migration
    {
        /// <summary>
        /// Running this twice still leaves one active row, because an existing row is updated
        /// rather than inserted again.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
#pragma warning disable SA1118

            // GO splits the script into batches; the INSERT has no column list, so its two values
            // fill the table's insertable columns in order.
            migrationBuilder.Sql(@"

                EXEC AddTranslation 'DISPO.DISPOSE_AFTER_DATE', 'Dispose After Date' 
                GO


                IF NOT EXISTS (SELECT * FROM dbo.DispositionAuthorizationActions WHERE [Name] = 'Timed Disposition Approval')
                BEGIN
                    INSERT INTO dbo.DispositionAuthorizationActions
                    SELECT 'Timed Disposition Approval', 'true'
                END
                ELSE
                BEGIN
                    UPDATE dbo.DispositionAuthorizationActions
                       SET Active = 'true'
                     WHERE [Name] = 'Timed Disposition Approval'
                END
			");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
