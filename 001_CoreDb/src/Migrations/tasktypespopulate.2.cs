using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Core.Db;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230502155934_task-types-populate")]
    public partial class tasktypespopulate : Migration
    {
        /// <summary>
        /// Defines no Up or Down steps, so applying or reverting this migration changes nothing in
        /// the schema.
        /// </summary>
        public tasktypespopulate()
        {
        }
    }
}
