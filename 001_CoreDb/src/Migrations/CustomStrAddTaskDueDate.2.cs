using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20211018190155_CustomStrAddTaskDueDate")]
public partial class CustomStrAddTaskDueDate : Migration
{
    /// <summary>
    /// Empty constructor; Up and Down come from the other partial-class file, if one exists.
    /// </summary>
    public CustomStrAddTaskDueDate()
    {
    }
}
