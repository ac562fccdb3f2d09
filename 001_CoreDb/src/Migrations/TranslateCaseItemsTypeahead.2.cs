namespace Core.Db.Migrations
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;

    [DbContext(typeof(TrackerContext))]
    [Migration("20220311083125_TranslateCaseItemsTypeahead")]
    public partial class TranslateCaseItemsTypeahead : Migration
    {
    }
}
