using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    public partial class deletetemplatetooltiptranslation : Migration
    {
    }
}
