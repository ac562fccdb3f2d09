using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20230131152317_TaskTemplateTranslations")]
public partial class TaskTemplateTranslations : Migration
{
}
