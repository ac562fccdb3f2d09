using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211018190155_CustomStrStatusMessage")]
    public partial class CustomStrStatusMessage : Migration
    {
    }
}
