using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220207214409_PersonMergeWarningTranslation")]
    public partial class PersonMergeWarningTranslation : Migration
    {
    }
}
