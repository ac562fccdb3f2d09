using Core.Db;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    /// <summary>
    /// The CustomStrExpungeMessageSettings class.
    /// </summary>
    [DbContext(typeof(TrackerContext))]
    [Migration("20220111200155_CustomStrExpungeMessageSettings")]
    public partial class CustomStrExpungeMessageSettings : Migration
    {
    }
}
