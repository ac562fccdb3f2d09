using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20220323112409_CustomStringContactAdminInfoMessage")]
    public partial class CustomStringContactAdminInfoMessage : Migration
    {
    }
}
