using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20221212095754_COCProcedureItemSharing")]
    public partial class COCProcedureItemSharing : Migration { }
}
