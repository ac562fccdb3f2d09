using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    public partial class soundexsearchtranslation : Migration
    {
    }
}
