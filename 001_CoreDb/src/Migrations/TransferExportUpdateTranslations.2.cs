using Core.Db;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230425122125_TransferExportUpdateTranslations")]
    public partial class TransferExportUpdateTranslations : Migration
    {
    }
}
