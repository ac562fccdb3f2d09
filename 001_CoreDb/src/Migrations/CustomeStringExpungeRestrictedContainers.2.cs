using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210927162355_CustomeStringExpungeRestrictedContainers")]
    public partial class CustomeStringExpungeRestrictedContainers : Migration
    {
        /// <summary>
        /// Empty constructor; no Up or Down override is shown here, so applying this migration
        /// changes no schema by itself.
        /// </summary>
        public CustomeStringExpungeRestrictedContainers()
        {
        }
    }
}
