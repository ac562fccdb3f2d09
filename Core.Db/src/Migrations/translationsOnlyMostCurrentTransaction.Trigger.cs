/*
 * Installs a SQL Server trigger on Translation that, after any insert, update or delete, rebuilds
 * the TranslationWithTxPinner rows for each affected language from CurrentTransaction_Translation;
 * Down drops the trigger.
 */
using System.Text;
using Core.DomainModel;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
namespace Core.Db.Migrations
{
  [DbContext(typeof(TrackerContext))]
  [Migration("20210915133041_translations-only-most-current-transaction")]
  public partial class translationsOnlyMostCurrentTransaction : Migration
  {
    public translationsOnlyMostCurrentTransaction()
    {
    }

    #region migration
    protected override void Up(MigrationBuilder migrationBuilder)
    {
      var sb = new StringBuilder();
      sb.AppendLine("CREATE TRIGGER UpdateTranslationWithTxPinner ON [Translation] AFTER INSERT, UPDATE, DELETE AS");
      sb.AppendLine("BEGIN");
      // Languages come from both Inserted and Deleted, so an update that moves a row to another
      // language refreshes both the old and the new language.
      sb.AppendLine("  DELETE FROM dbo.[TranslationWithTxPinner] WHERE [Language] IN(SELECT DISTINCT [Language] FROM Inserted UNION SELECT DISTINCT [Language] FROM Deleted);");
      // There is no column list, so TranslationWithTxPinner's columns must be in this order: Key,
      // Language, Url, Name, TransactionId.
      sb.AppendLine("  INSERT INTO dbo.[TranslationWithTxPinner] SELECT [Key], [Language], [Url], [Name], [TransactionId] FROM dbo.[CurrentTransaction_Translation] WHERE [Language] IN(SELECT DISTINCT [Language] FROM Inserted UNION SELECT DISTINCT [Language] FROM Deleted);");
      sb.AppendLine("END;");
      migrationBuilder.Sql(sb.ToString());
    }
    protected override void Down(MigrationBuilder migrationBuilder)
    {
      // Only the trigger is removed; rows already copied into TranslationWithTxPinner stay.
      migrationBuilder.Sql("DROP TRIGGER UpdateTranslationWithTxPinner;");
    }
    #endregion
  }
}
