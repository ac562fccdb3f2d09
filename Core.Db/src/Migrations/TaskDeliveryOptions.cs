using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20221205154119_TaskDeliveryOptions")]
    public partial class TaskDeliveryOptions : Migration
    {
    }
}
