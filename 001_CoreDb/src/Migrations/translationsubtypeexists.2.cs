using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230427133550_translation-sub-type-exists")]
    public partial class translationsubtypeexists : Migration
    {
    }
}
