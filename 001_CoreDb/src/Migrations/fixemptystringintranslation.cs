using Core.Db.Tracker;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230602144855_fix-empty-string-in-translation")]
    public partial class fixemptystringintranslation : Migration
    {
    }
}
