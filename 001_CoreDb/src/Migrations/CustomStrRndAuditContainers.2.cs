using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210827123935_CustomStrRndAuditContainers")]
    public partial class CustomStrRndAuditContainers : Migration
    {
    }
}
