using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230410094744_TranslateOrgItemSharingNotification")]
    public partial class TranslateOrgItemSharingNotification : Migration
    {
    }
}
