using Core.Db;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211207064712_AddedDateTimeOverwriteAllToOrganization")]
    public partial class AddedDateTimeOverwriteAllToOrganization : Migration
    {
    }
}
