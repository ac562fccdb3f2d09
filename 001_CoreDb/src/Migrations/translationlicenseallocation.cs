using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Core.Db.DataModels;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211027185122_translation-license-allocation")]
    public partial class translationlicenseallocation : Migration
    {
    }
}
