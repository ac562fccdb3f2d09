namespace Core.Db.Migrations
{
	using Microsoft.EntityFrameworkCore.Infrastructure;
	using Microsoft.EntityFrameworkCore.Migrations;

	[DbContext(typeof(TrackerContext))]
	[Migration("20220721150157_TranslateOrgItemSharingTab")]
	public partial class TranslateOrgItemSharingTab : Migration
	{
		/// <summary>
		/// EF Core tooling creates migrations by reflection, so this parameterless constructor must
		/// stay public.
		/// </summary>
		public TranslateOrgItemSharingTab()
		{
		}
	}
}
