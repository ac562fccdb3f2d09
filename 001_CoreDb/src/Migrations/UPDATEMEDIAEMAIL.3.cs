using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220107172644_UPDATE-MEDIAEMAIL")]
    public partial class UPDATEMEDIAEMAIL : Migration
    {
    }
}
