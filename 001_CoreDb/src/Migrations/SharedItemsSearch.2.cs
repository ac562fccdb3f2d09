using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System.ComponentModel.Design;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230405170439_SharedItemsSearch")]
    public partial class SharedItemsSearch : Migration
    {
        /// <summary>
        /// EF Core needs a public parameterless constructor to instantiate the migration when
        /// applying or listing migrations.
        /// </summary>
        public SharedItemsSearch()
        {
        }
    }
}
