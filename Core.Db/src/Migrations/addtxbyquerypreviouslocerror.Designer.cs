using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230607212729_add-txbyquery-previous-loc-error")]
    public partial class addtxbyquerypreviouslocerror : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.Sql(@"
                EXEC AddTranslation 'ITEMS.CHECK_IN.CANNOT_USE_PREVIOUS_LOCATION_TX_QUERY', 'Cannot use previous location when performing an Item Search Transaction'
            ");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
