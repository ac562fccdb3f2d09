using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Core.Db;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
	[Migration("20230329131236_TaskTypeTable")]
    public partial class TaskTypeTable : Migration
	{
	}
}
