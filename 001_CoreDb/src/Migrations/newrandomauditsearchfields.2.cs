#pragma warning disable 1591
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    public partial class newrandomauditsearchfields : Migration
    {
    }
}
#pragma warning restore 1591
