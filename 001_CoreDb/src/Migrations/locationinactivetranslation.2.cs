using Core.Db.Entities.Maintain;
using Core.Db.Model;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211221163634_location-inactive-translation")]
    public partial class locationinactivetranslation : Migration
    {
    }
}
