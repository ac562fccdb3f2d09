#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20221025210818_AddExecludeUserFroAzureFunctionUpdate")]
    public partial class AddExecludeUserFroAzureFunctionUpdate : Migration
    {
    }
}
