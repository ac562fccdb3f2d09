/*
 * Returns translated person headings as one string for an organization, an optional language
 * template and a flag; isHistory defaults to false.
 */
using Core.Db;
using Core.Db.Models;

namespace Core.Helpers.Translations
{
    public interface IPersonTranslateHeadings
    {
        string GetTranslatedHeadings(long orgId, long? languageTemplateId, bool showCasePersonFields, bool isHistory = false);
    }
}
