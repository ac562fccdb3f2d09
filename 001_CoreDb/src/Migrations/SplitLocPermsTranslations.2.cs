using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230718215033_SplitLocPermsTranslations")]
    /// <inheritdoc />
    public partial class SplitLocPermsTranslations : Migration
    {
    }
}
