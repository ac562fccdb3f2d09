#nullable disable

namespace Core.Db.Migrations
{
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(TrackerContext))]
    [Microsoft.EntityFrameworkCore.Migrations.Migration("20210928144511_ChangeCustomStringContainers")]
    public partial class ChangeCustomStringContainers : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
    }
}
