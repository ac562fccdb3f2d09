using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Core.Db;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220715185359_OrganizationTimeZone")]
    public partial class OrganizationTimeZone : Migration
    {
    }
}
