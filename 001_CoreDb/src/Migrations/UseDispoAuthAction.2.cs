using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Core.DbContexts;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230517132646_UseDispoAuthAction")]
    public partial class UseDispoAuthAction : Migration
    {
    }
}
