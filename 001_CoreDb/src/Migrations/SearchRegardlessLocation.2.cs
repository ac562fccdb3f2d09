#nullable disable

namespace Core.Db.Migrations
{
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(global::Core.Db.Data.TrackerContext))]
    [Microsoft.EntityFrameworkCore.Migrations.Migration("20230809200027_SearchRegardlessLocation")]
    public partial class SearchRegardlessLocation : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
    }
}
