using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210917206468_CustomStrAddTaskLogCaseReviewAndNote")]
    public partial class CustomStrAddTaskLogCaseReviewAndNote : Migration
    {
    }
}
