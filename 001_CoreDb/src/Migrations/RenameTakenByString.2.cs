using Core.Db;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210902234410_RenameTakenByString")]
    public partial class RenameTakenByString : Migration
    {
        /// <summary>
        /// EF Core creates migrations through a parameterless constructor; this one adds no setup
        /// of its own.
        /// </summary>
        public RenameTakenByString()
        {
        }
    }
}
