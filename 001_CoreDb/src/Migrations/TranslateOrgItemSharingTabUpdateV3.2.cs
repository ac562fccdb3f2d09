using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContextAttribute(typeof(TrackerContext))]
    [MigrationAttribute("20230117141638_TranslateOrgItemSharingTabUpdateV3")]
    public partial class TranslateOrgItemSharingTabUpdateV3 : Migration
    {
    }
}
