/*
 * Entity Framework Core migration that removes the SystemServices row with Id 6 through raw SQL,
 * changing data but not schema.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220119201501_changeSystemServices")]
    public partial class changeSystemServices : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // If no row has Id 6, the DELETE affects zero rows without error, so Up still
            // completes.
            migrationBuilder.Sql(@"
                DELETE FROM 
                    SystemServices
                WHERE 
                    Id = 6
            ");
        }

        /// <summary>
        /// Down is empty, so rolling back this migration does not restore the deleted row.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
