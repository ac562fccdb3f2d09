using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;

namespace Core.Db.Migrations {
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20210907232954_WorkflowUserGroup")]
    public partial class WorkflowUserGroup : Migration
    {
    }
}
