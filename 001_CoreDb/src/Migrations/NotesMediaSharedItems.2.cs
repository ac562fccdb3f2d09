using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(TrackerContext))]
    [Migration("20230220165533_NotesMediaSharedItems")]
    public partial class NotesMediaSharedItems : Migration
    {
    }
}
