/*
 * Rewrites every TaskTypes row whose TaskDeliveryOption is 1 to 0 using raw SQL, and does nothing
 * on rollback.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230619181954_remove-task-delivery-option")]    
    public partial class removetaskdeliveryoption : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Running the UPDATE through EXEC makes SQL Server execute it as a separate dynamic
            // batch.
            migrationBuilder.Sql(@"EXEC('
                                    UPDATE TaskTypes SET TaskDeliveryOption = 0 WHERE TaskDeliveryOption = 1'

            )");
        }

        /// <summary>
        /// Rolling back leaves the rewritten rows at 0, and rows that held 1 can no longer be told
        /// apart from other 0 rows.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        { 
            
        }

    }
}
