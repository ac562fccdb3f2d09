#pragma warning disable CS8785
#nullable enable
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20230601213431_add-missing-tx-by-query-translations")]
public partial class addmissingtxbyquerytranslations : Migration
{ }


#pragma warning restore CS8785
