using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20221205153555_error-message-for-people-updater")]
    public partial class errormessageforpeopleupdater : Migration
    {
    }
}
