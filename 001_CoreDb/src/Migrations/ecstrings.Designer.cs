 using System.Text.Json.Nodes;
 using Core.Db;
using Core.Db.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210722164636_ec-strings")]
    public partial class ecstrings : Migration
    {
    }
}
