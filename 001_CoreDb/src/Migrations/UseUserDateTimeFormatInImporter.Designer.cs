using System;
using Core.Db;
using Core.Db.Config;
using Core.Db.Import;
using Core.Db.Player;
using Core.Db.User;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion.Internal;
using Object = Core.Db.Object;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220110172822_UseUserDateTimeFormatInImporter")]
    public partial class UseUserDateTimeFormatInImporter : Migration
    {
    }
}
