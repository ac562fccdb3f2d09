namespace Core.Db.Migrations;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Core.Db;

[DbContext(typeof(TrackerContext))]
[Migration("20221118142219_tag-model-count")]
public partial class tagmodelcount : Migration {
}
