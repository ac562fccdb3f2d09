using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    public partial class RemoveCommanderUniqueRestriction : Migration
    {

        /// <summary>
        /// Parameterless constructor so EF Core tooling can instantiate this migration.
        /// </summary>
        public RemoveCommanderUniqueRestriction() : base() { }
    }
}
