using Microsoft.EntityFrameworkCore.Infrastructure;
using TrackerContext = Core.Db.DbContext.TrackerContext;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211004171945_OrgDefaultDateFormat")]
    public partial class OrgDefaultDateFormat : Migration
    {
    }
}
