using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Core.Db;

namespace Core.Db.Migrations {
    [DbContext(typeof(TrackerContext))]
    [Migration("20220822173922_MassUpdateUserDateFormatMessageImprove")]
    public partial class MassUpdateUserDateFormatMessageImprove : Migration {
        /// <summary>
        /// EF Core creates migrations through a public parameterless constructor, so this one must
        /// stay.
        /// </summary>
        public MassUpdateUserDateFormatMessageImprove() { }
    }
}
