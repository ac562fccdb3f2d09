namespace Core.Helpers.Translations
{
    /// <summary>
    /// Looks up translations by key for a language template or an organization.
    /// </summary>
    public interface ITranslationsHelperBase
    {
        string GetTranslationOrEmpty(string key, long? languageTemplateId = null);
        string GetTranslationOrKey(string key, long? languageTemplateId);
        string GetTranslationOrDefault(string key, string defaultValue, long languageTemplateId);
        string GetOrgTranslationOrEmpty(string key, long orgId);
        string GetLocalizedString(long languageTemplateId, string key);
        string TranslateHeadings(IEnumerable<string> headings, long orgId, long? languageTemplateId = null);
    }
}
