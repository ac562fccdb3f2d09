namespace Core.Db.Migrations
{
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;
    
    [DbContext(typeof(TrackerContext))]
    [Migration("20210726121451_sync-with-legacy-api-translations")]
    public partial class syncwithlegacyapitranslations : Migration
    {
    }
}
