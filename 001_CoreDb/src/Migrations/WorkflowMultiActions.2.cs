using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    public partial class WorkflowMultiActions : Migration
    {
        /// <summary>
        /// EF Core needs a public parameterless constructor to create migrations.
        /// </summary>
        public WorkflowMultiActions()
        {
        }
    }
}
