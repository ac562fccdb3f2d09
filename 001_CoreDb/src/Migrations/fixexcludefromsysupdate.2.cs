using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230331183409_fix-exclude-from-sys-update")]
    public partial class fixexcludefromsysupdate : Migration
    {
    }
}
