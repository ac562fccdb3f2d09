using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220124173155_AlterDeleteOrgSql-SP")]
    public partial class AlterDeleteOrgSqlSP : Migration
    {
        /// <summary>
        /// Empty constructor; the Up/Down steps live in other parts of this partial class, run in
        /// order of the Migration id.
        /// </summary>
        public AlterDeleteOrgSqlSP()
        {
        }
    }
}
