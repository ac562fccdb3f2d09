using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20220905215256_MfaRemeberMeToken")]
    public partial class MfaRemeberMeToken : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
    }
}
