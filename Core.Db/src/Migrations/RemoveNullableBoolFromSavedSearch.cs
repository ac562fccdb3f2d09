using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20230608101042_RemoveNullableBoolFromSavedSearch")]
public partial class RemoveNullableBoolFromSavedSearch : Migration
{
}
