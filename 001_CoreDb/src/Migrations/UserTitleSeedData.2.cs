namespace Core.Db.Migrations
{
    using Microsoft.EntityFrameworkCore.Migrations;

    public partial class UserTitleSeedData : Migration
    {
        /// <summary>
        /// EF Core creates migrations by reflection, needing this parameterless constructor.
        /// </summary>
        public UserTitleSeedData()
        {
        }
    }
}
