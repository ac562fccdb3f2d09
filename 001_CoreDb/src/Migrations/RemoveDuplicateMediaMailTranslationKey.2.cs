using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220322210246_RemoveDuplicateMediaMailTranslationKey")]
    public partial class RemoveDuplicateMediaMailTranslationKey : Migration
    {
    }
}
