/*
 * EF Core migration bound to TrackerContext, whose Migration attribute id sets when it runs among
 * that context's migrations.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20221214120052_DispoAuthStatus")]
    public partial class DispoAuthStatus : Migration
    {
        /// <summary>
        /// EF Core creates migrations by reflection, which needs this public parameterless
        /// constructor.
        /// </summary>
        public DispoAuthStatus() { }
    }
}
