using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220916175702_MassUpdateUserDateFormatMessage")]
    public partial class MassUpdateUserDateFormatMessage : Migration
    {
    }
}
