namespace Core.Db.Migrations
{
    using Microsoft.EntityFrameworkCore.Metadata;
    using Microsoft.EntityFrameworkCore.Migrations;

    public partial class addtxbyquerymaxexceededtranslation : Migration
    {
    }
}
