using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210609174841_data-protection-keys")]
    public partial class dataprotectionkeys : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
    }
}
