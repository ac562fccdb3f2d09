namespace Core.Db.Migrations
{
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable
    [DbContext(typeof(TrackerContext))]
    [Migration("20230626111957_NotesColumnCustomString")]
    public partial class NotesColumnCustomString : Migration
    {
    }
}
