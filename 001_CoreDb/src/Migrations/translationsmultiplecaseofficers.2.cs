using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

// ReSharper disable once CheckNamespace

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211028133041_translations-multiple-case-officers")]
    public partial class translationsmultiplecaseofficers : Migration
    {
        /// <summary>
        /// EF Core creates migrations through a public parameterless constructor, so keep this one
        /// public and without side effects.
        /// </summary>
        public translationsmultiplecaseofficers()
        {
        }
    }
}
