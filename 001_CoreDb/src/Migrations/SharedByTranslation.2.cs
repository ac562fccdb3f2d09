using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220210212221_SharedByTranslation")]
    public partial class SharedByTranslation : Migration
    {
        /// <summary>
        /// Empty constructor; EF Core finds this migration through the DbContext and Migration
        /// attributes, whose identifier orders it among migrations.
        /// </summary>
        public SharedByTranslation()
        {
        }
    }
}
