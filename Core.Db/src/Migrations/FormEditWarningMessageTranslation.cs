/*
 * Adds one translatable warning string for form option edits: a name row with an English default,
 * then a localized value for each matching English, Japanese, Russian and Spanish language
 * template. Rolling back removes nothing.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210917220643_FormEditWarningMessageTranslation")]
    public partial class FormEditWarningMessageTranslation : Migration
    {
        /// <summary>
        /// Runs the whole script as one SQL batch so that the identity variable declared in it
        /// stays in scope for every insert.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SCOPE_IDENTITY returns the key of the CustomStringNames row inserted just before it
            // in this batch. Each insert-select then adds one value row per template whose name
            // ends with the language in parentheses, so no match adds nothing and two matches add
            // two rows. Passing false keeps the script inside the migration's transaction.
            migrationBuilder.Sql(@"
                insert into CustomStringNames (Name,DefaultValue) values ('FORMS.WARNING_MESSAGE.EDIT_OPTION', 'You are about to update a name or value that may be used in the system.  This edit will change the name but not the data where it is used.  It is suggested that you disable this option and create the new value')

                declare @customStringNamesId int;
                select @customStringNamesId= SCOPE_IDENTITY();

                insert into CustomStringValues (CustomStringNameId,LanguageTemplateId,Value) 
	                select @customStringNamesId, Id, 'You are about to update a name or value that may be used in the system.  This edit will change the name but not the data where it is used.  It is suggested that you disable this option and create the new value' from LanguageTemplates where Name like '%(English)';

                insert into CustomStringValues (CustomStringNameId,LanguageTemplateId,Value) 
	                select @customStringNamesId, Id, 'システムで使用される可能性のある名前または値を更新しようとしています。 この編集により、名前は変更されますが、使用されているデータは変更されません。 このオプションを無効にして、新しい値を作成することをお勧めします' from LanguageTemplates where Name like '%(Japanese)';

                insert into CustomStringValues (CustomStringNameId,LanguageTemplateId,Value) 
	                select @customStringNamesId, Id, 'Вы собираетесь обновить имя или значение, которое может использоваться в системе. Это редактирование изменит имя, но не данные, в которых оно используется. Предлагается отключить эту опцию и создать новое значение' from LanguageTemplates where Name like '%(Russian)';

                insert into CustomStringValues (CustomStringNameId,LanguageTemplateId,Value) 
	                select @customStringNamesId, Id, 'Está a punto de actualizar un nombre o valor que puede usarse en el sistema. Esta edición cambiará el nombre pero no los datos donde se usa. Se sugiere que desactive esta opción y cree el nuevo valor' from LanguageTemplates where Name like '%(Spanish)';

                ", false);
        }
        /// <summary>
        /// Empty, so reverting this migration leaves the inserted name and value rows in the
        /// database.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
