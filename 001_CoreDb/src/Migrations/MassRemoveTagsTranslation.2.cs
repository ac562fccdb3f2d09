#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional
namespace Core.Db.Migrations
{
    /// <inheritdoc />
    public partial class MassRemoveTagsTranslation : Migration
    {
    }
}
#pragma warning restore CA1814 // Prefer jagged arrays over multidimensional
