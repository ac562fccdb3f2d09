#nullable disable

namespace Core.Db.Migrations
{
    [global::Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(global::Core.Db.TrackerContext))]
    [global::Microsoft.EntityFrameworkCore.Migrations.Migration("20220911122404_UpdateSupervisor")]
    public partial class UpdateSupervisor : global::Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        public UpdateSupervisor() : base() { }
    }
}
