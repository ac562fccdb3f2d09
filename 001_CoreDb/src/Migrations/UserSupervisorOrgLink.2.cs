#nullable disable

namespace Core.Db.Migrations
{
    public partial class UserSupervisorOrgLink : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <summary>
        /// EF Core tooling creates migrations through a public parameterless constructor.
        /// </summary>
        public UserSupervisorOrgLink() { }
    }
}
