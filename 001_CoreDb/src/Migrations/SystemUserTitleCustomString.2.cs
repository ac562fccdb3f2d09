using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations;
#nullable disable
[DbContext(typeof(TrackerContext))]
[Migration("20220615125438_SystemUserTitleCustomString")]
public partial class SystemUserTitleCustomString : Migration
{
    /// <summary>
    /// EF Core creates each migration through a parameterless constructor; the Migration
    /// attribute's id sets its order.
    /// </summary>
    public SystemUserTitleCustomString()
    {
    }
}
#nullable restore
