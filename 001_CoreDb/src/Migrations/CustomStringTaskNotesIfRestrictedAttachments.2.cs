using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220210112409_CustomStringTaskNotesIfRestrictedAttachments")]
    public partial class CustomStringTaskNotesIfRestrictedAttachments : Migration
    {
    }
}
