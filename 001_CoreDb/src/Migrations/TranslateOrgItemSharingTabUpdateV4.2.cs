using System.Reflection.Emit;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Core.Db.Migrations
{
    public partial class TranslateOrgItemSharingTabUpdateV4 : Migration
    {
        /// <summary>
        /// Empty constructor; this partial class defines no Up or Down here, so applying it changes
        /// no schema.
        /// </summary>
        public TranslateOrgItemSharingTabUpdateV4()
        {
        }
    }
}
