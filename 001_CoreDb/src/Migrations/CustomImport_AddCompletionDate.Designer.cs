using Core.Db;
using Core.Db.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230223200358_CustomImport_AddCompletionDate")]
    public partial class CustomImport_AddCompletionDate : Migration
    {
    }
}
