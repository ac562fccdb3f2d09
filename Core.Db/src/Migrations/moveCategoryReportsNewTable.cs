using Core.Db.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220419202143_moveCategoryReportsNewTable")]
    public partial class moveCategoryReportsNewTable : Migration
    {
    }
}
