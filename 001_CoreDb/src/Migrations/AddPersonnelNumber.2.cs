using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Infrastructure;
using System.Diagnostics.CodeAnalysis;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))][SuppressMessage("ReSharper", "InconsistentNaming")]
    [Migration("20220829171228_AddPersonnelNumber")]
    public partial class AddPersonnelNumber : Migration
    {
    }
}
