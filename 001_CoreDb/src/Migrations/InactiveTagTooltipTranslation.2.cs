using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220509055150_InactiveTagTooltipTranslation")]
    public partial class InactiveTagTooltipTranslation : Migration
    {
    }
}
