using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Core.Db;
using MongoDB.Bson;

#nullable disable

namespace Core.Db.Migrations
{
    public partial class DiscrepancyReportFixedColumn : Migration
    {
    }
}
