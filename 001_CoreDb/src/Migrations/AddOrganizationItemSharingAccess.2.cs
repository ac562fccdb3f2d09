using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220701145044_AddOrganizationItemSharingAccess")]
    public partial class AddOrganizationItemSharingAccess : Migration
    {
    }
}
