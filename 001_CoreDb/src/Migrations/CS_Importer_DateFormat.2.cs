using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220114174439_CS_Importer_DateFormat")]
    public partial class CS_Importer_DateFormat : Migration
    {
        /// <summary>
        /// Empty constructor; EF Core finds this migration via the Migration and DbContext
        /// attributes.
        /// </summary>
        public CS_Importer_DateFormat()
        {
        }
    }
}
