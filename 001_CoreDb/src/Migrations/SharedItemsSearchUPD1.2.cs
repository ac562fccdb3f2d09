using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230704110345_SharedItemsSearchUPD1")]
    public partial class SharedItemsSearchUPD1 : Migration
    {
    }
}
