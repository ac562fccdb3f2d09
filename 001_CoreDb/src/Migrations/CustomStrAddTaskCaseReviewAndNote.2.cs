using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210916205328_CustomStrAddTaskCaseReviewAndNote")]
    public partial class CustomStrAddTaskCaseReviewAndNote : Migration
    {
    }
}
