#nullable disable

namespace Core.Db.Migrations
{
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(Core.Db.TrackerContext))]
    [Microsoft.EntityFrameworkCore.Migrations.Migration("20210723151821_CoCStoredProcFullPath")]
    public partial class CoCStoredProcFullPath : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
    }
}
