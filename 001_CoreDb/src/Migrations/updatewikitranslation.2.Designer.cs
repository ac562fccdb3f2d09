#nullable enable
using Core.Db;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230314173306_update-wiki-translation")]
    public partial class updatewikitranslation : Microsoft.EntityFrameworkCore.Migrations.Migration {
        public updatewikitranslation()
        {
        }
    }
}
