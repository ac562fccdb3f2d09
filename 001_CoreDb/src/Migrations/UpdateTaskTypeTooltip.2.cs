using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Core.Db;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    public partial class UpdateTaskTypeTooltip : Migration
    {
        /// <summary>
        /// EF Core creates migrations through a public parameterless constructor, so this must
        /// stay.
        /// </summary>
        public UpdateTaskTypeTooltip()
        {
        }
    }
}
