using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CS1591

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230307104724_DispoAuthEmailVerbiage")]
    public partial class DispoAuthEmailVerbiage : Migration
    {
    }
}
#pragma warning restore CS1591
