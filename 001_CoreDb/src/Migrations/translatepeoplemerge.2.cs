using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20211215103551_translate-people-merge")]
public partial class translatepeoplemerge : Migration
{
}
