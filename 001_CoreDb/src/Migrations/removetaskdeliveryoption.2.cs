using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations;

/// <inheritdoc />
[DbContext(typeof(TrackerContext))]
[Migration("20230619181954_remove-task-delivery-option")]
public partial class removetaskdeliveryoption : Migration
{
}
