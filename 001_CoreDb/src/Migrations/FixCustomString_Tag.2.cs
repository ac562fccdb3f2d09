using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211116115215_FixCustomString_Tag")]
    public partial class FixCustomString_Tag : Migration
    {
        /// <summary>
        /// EF Core instantiates migrations by reflection, so this public parameterless constructor
        /// must remain.
        /// </summary>
        public FixCustomString_Tag()
        {
        }
    }
}
