using Core.Db;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220315133855_CustomStringChangePersonTypePermission")]
    public partial class CustomStringChangePersonTypePermission : Migration
    {
        /// <summary>
        /// Parameterless constructor lets EF Core tooling instantiate this migration; the partial
        /// class's Up and Down steps hold the schema changes.
        /// </summary>
        public CustomStringChangePersonTypePermission()
        {
        }
    }
}
