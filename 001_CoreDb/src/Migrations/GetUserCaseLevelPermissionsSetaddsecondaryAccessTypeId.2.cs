using Core.Db.Entities;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211019082504_GetUserCaseLevelPermissionsSet-add-secondaryAccessTypeId")]
    public partial class GetUserCaseLevelPermissionsSetaddsecondaryAccessTypeId : Migration
    {
    }
}
