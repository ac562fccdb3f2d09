using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Microsoft.EntityFrameworkCore.Metadata;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210827123935_CustomStrOrgDefaultDateTimeFormatContainers")]
    public partial class CustomStrOrgDefaultDateTimeFormatContainers : Migration
    {
    }
}
