using Core.Db;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220204133406_RenameRandomAuditIncludeContainer")]
    public partial class RenameRandomAuditIncludeContainer : Migration
    {
    }
}
