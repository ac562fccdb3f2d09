using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230110171910_TranslateOrgItemSharingTabUpdateV2")]
    public partial class TranslateOrgItemSharingTabUpdateV2 : Migration
    {
    }
}
