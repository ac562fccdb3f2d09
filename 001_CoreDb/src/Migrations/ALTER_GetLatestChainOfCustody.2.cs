using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230310160836_ALTER_GetLatestChainOfCustody")]
    public partial class ALTER_GetLatestChainOfCustody : Migration
    {
    }
}
