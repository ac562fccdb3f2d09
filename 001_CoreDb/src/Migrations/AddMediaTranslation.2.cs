using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211201064247_Add-Media-Translation")]
    public partial class AddMediaTranslation : Migration
    {

    }
}
