using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(Core.Db.TrackerContext))]
    [Migration("20230717070731_UpdateActionDisabledCustomString")]
    public partial class UpdateActionDisabledCustomString : Migration
    {
    }
}
