using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211515190155_CustomStrOrgSettings")]
    public partial class CustomStrOrgSettings : Migration
    {
        /// <summary>
        /// Parameterless constructor; the migration's schema steps live in the other half of this
        /// partial class.
        /// </summary>
        public CustomStrOrgSettings()
        {
        }
    }
}
