using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220130202038_TranslateDataExport")]
    public partial class TranslateDataExport : Migration
    {
        /// <summary>
        /// EF Core creates migrations through a public parameterless constructor, so this must stay
        /// public and take no arguments.
        /// </summary>
        public TranslateDataExport()
        {
        }
    }
}
