using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230125111600_UpdateTaskTitleandtooltipCustomString")]
    public partial class UpdateTaskTitleandtooltipCustomString : Migration
    {
    }
}
