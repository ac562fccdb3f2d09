using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230204060603_AuthDispoAction")]
    public partial class AuthDispoAction : Migration
    {
    }
}
