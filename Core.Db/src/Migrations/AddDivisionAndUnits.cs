/*
 * Declares an Entity Framework Core migration, bound to TrackerContext by its DbContext attribute
 * and ordered among migrations by the timestamped identifier in its Migration attribute.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220628212340_AddDivisionAndUnits")]
    public partial class AddDivisionAndUnits : Migration
    {
        /// <summary>
        /// The public parameterless constructor lets EF Core tooling create the migration by
        /// reflection; it adds nothing beyond the base constructor.
        /// </summary>
        public AddDivisionAndUnits() { }
    }
}
