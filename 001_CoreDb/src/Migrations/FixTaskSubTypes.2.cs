using Core.Db.Types;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    public partial class FixTaskSubTypes : Migration
    {
    }
}
