using Core.Db;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220217155825_RandomAuditReportPermissions")]
    public partial class RandomAuditReportPermissions : Migration
    {
    }
}
