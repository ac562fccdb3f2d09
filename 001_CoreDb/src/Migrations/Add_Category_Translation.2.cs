using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
#pragma warning disable 1591

    [DbContext(typeof(TrackerContext))]
    [Migration("20220112101947_Add_Category_Translation")]
    public partial class Add_Category_Translation : Migration
#pragma warning restore 1591
    {
        /// <summary>
        /// Parameterless constructor; EF Core tooling instantiates migrations found via the
        /// Migration attribute.
        /// </summary>
        public Add_Category_Translation() {}
    }
}
