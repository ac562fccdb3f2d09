using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230703064313_UpdateNavSearchPlaceHolder")]
    public partial class UpdateNavSearchPlaceHolder : Migration
    {
    }
}
