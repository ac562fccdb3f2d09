using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210917115254_mobile-tasks-translations")]
    public partial class mobiletaskstranslations : Migration
    {
        /// <summary>
        /// Empty migration body: no Up or Down override here, so applying it changes no schema.
        /// </summary>
        public mobiletaskstranslations()
        {
        }
    }
}
