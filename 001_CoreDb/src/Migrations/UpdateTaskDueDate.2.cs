using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220131220152_UpdateTaskDueDate")]
    public partial class UpdateTaskDueDate : Migration
    {
    }
}
