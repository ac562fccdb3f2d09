using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230621174549_customStringMediaExpiraryMessage")]
    public partial class customStringMediaExpiraryMessage : Migration
    {
    }
}
