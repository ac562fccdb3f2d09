using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230201135944_TranslateOrgItemSharingTabUpdateV5")]
    public partial class TranslateOrgItemSharingTabUpdateV5 : Migration {
    }
}
