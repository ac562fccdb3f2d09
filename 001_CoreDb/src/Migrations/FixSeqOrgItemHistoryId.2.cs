using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220815230602_FixSeqOrgItemHistoryId")]
    public partial class FixSeqOrgItemHistoryId : Migration
    {
    }
}
