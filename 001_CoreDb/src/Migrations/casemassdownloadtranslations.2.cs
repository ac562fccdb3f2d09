using Core.Db;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230208180531_case-mass-download-translations")]
    public partial class casemassdownloadtranslations : Migration
    {
        public casemassdownloadtranslations()
        {
        }
    }
}
