using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Microsoft.EntityFrameworkCore.Migrations.Migration("20220119105217_translate-mass-download-media")]
    public partial class translatemassdownloadmedia : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
    }
}
