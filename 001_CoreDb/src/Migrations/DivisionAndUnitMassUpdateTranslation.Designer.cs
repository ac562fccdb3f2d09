#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    public partial class DivisionAndUnitMassUpdateTranslation : Migration
    {
    }
}
