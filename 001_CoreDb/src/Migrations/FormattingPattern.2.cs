using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210723194456_FormattingPattern")]
    public partial class FormattingPattern : Migration
    {
        /// <summary>
        /// EF Core creates migrations by reflection, so a parameterless constructor must stay.
        /// </summary>
        public FormattingPattern() : base()
        {
        }
    }
}
