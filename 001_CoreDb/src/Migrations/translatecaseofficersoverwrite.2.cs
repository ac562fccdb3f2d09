// ReSharper disable once CheckNamespace

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220112092957_translate-case-officers-overwrite")]
    public partial class translatecaseofficersoverwrite : Migration
    {
    }
}
