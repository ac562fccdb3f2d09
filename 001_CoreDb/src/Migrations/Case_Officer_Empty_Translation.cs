using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211207072829_Case_Officer_Empty_Translation")]
    public partial class Case_Officer_Empty_Translation : Migration
    {
    }
}
