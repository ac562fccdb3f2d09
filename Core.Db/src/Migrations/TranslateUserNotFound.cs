/*
 * Entity Framework Core migration whose upgrade runs raw SQL calling AddTranslation for the
 * USER.USER_NOT_FOUND key.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Core.Db;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230718082422_TranslateUserNotFound")]
    public partial class TranslateUserNotFound : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
			// Passes the translation key first and the display text second.
			migrationBuilder.Sql($@"		    
                EXEC AddTranslation 'USER.USER_NOT_FOUND', 'User not found' 
                GO
			");
        }

        /// <summary>
        /// Left empty, so reverting keeps whatever AddTranslation wrote.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
