using Core.Db;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20221212172001_TranslateForbidDisposalForSharedItems")]
    public partial class TranslateForbidDisposalForSharedItems : Migration
    {
    }
}
