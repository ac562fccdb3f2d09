using Core.Db.Contexts;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20210927092717_AddedActiveFlagToNotes")]
    public partial class AddedActiveFlagToNotes : Migration
    {
    }
}
