using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20230307145134_TranslateOrgItemSharingTabUpdateV6")]
public partial class TranslateOrgItemSharingTabUpdateV6 : Migration
{
}
