using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable 1591

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20221115155411_saved-search-version")]
    public partial class savedsearchversion : Migration
    {
    }
}
#pragma warning restore 1591
