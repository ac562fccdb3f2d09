using Microsoft.EntityFrameworkCore.Migrations;
#pragma warning disable 1591
namespace Core.Db.Migrations
{
    public partial class AddIntelligentLabel : Migration
    {
    }
}
#pragma warning restore 1591
