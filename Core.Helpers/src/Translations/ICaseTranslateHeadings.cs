/*
 * Returns translated headings as one string for an organization, an optional language template and
 * a person-field flag; isHistory defaults to false.
 */
using Core.Db;
using Core.Db.Models;

namespace Core.Helpers.Translations
{
    public interface ICaseTranslateHeadings
    {
        string GetTranslatedHeadings(long orgId, long? languageTemplateId, bool showCasePersonFields, bool isHistory = false);
    }
}
