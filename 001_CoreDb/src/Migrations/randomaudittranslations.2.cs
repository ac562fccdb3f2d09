using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Core.Db;
namespace Core.Db.Migrations
{
    public partial class randomaudittranslations : Migration
    {
    }
}
