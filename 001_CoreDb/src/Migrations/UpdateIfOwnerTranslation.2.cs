using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20220314194421_UpdateIfOwnerTranslation")]
public partial class UpdateIfOwnerTranslation : Migration
{
	/// <summary>
	/// EF Core instantiates migrations through a parameterless constructor; this one performs no
	/// extra setup.
	/// </summary>
	public UpdateIfOwnerTranslation()
	{

	}
}
