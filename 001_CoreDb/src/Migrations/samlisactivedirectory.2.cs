using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210729164656_saml-is-active-directory")]
    public partial class samlisactivedirectory : Migration
    {
    }
}
