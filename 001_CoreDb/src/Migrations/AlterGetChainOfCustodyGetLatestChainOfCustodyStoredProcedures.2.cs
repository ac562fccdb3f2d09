using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230314154620_AlterGetChainOfCustodyGetLatestChainOfCustodyStoredProcedures")]
    public partial class AlterGetChainOfCustodyGetLatestChainOfCustodyStoredProcedures : Migration
    {
    }
}
