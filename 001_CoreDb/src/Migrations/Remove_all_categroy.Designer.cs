namespace Core.Db.Migrations
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;
    using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

    [DbContext(typeof(TrackerContext))]
    [Migration("20211210130352_remove_all_categroy")]
    public partial class Remove_all_categroy : Migration
    {
    }
}
