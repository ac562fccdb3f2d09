#nullable disable

namespace Core.Db.Migrations
{
    [global::Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(TrackerContext))]
    [global::Microsoft.EntityFrameworkCore.Migrations.Migration("20210927092717_AddedActiveFlagToNotes")]
    public partial class AddedActiveFlagToNotes
    {
    }
}
