using Core.Db;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210928162725_CustomeStringExpungeMiscFieldsContainers")]
    public partial class CustomeStringExpungeMiscFieldsContainers : Migration
    {

    }
}
