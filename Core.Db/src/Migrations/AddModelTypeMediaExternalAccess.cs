/*
 * EF Core migration that seeds one ModelTypeModels row, 'MediaExternalAccess', with the fixed id
 * 44.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220119135320_Add-Model-Type-MediaExternalAccess")]
    public partial class AddModelTypeMediaExternalAccess : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // IDENTITY_INSERT is switched on so the explicit id 44 is stored, then switched off
            // again; false keeps the script inside the migration transaction.
            migrationBuilder.Sql(@"GO
                SET IDENTITY_INSERT [dbo].[ModelTypeModels] ON
                GO
                insert into ModelTypeModels (id,Name) values (44,'MediaExternalAccess')
                SET IDENTITY_INSERT [dbo].[ModelTypeModels] OFF
                GO", false);
        }

        /// <summary>
        /// Left empty, so rolling back does not remove row 44.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
