using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220329161004_MediaAccessEmailBodyUpdateV2")]
    public partial class MediaAccessEmailBodyUpdateV2 : Migration
    {
    }
}
