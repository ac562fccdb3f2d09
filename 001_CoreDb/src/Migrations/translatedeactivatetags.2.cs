namespace Core.Db.Migrations {
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;

    [DbContext (typeof (TrackerContext))]
    [Migration ("20211220115813_translate-deactivate-tags")]
    public partial class translatedeactivatetags : Migration {

    }
}
