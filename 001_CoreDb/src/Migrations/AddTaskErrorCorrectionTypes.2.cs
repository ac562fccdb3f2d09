namespace Core.Db.Migrations;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20230117150018_AddTaskErrorCorrectionTypes")]
public partial class AddTaskErrorCorrectionTypes : Migration {
}
