#nullable disable

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20211228120516_translation-mass-item-update")]
public partial class translationmassitemupdate : Migration
{
}
