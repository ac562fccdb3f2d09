using Core.Db;

namespace Core.Helpers.Translations
{
    /// <summary>
    /// Looks up translations: the key's value in the language template, else the key's default
    /// value. An organization's template is its active default one, else its first active one.
    /// </summary>
    public class TranslationsHelperBase : ITranslationsHelperBase
    {
        private readonly Func<TrackerContext> dbFactory;

        public TranslationsHelperBase(Func<TrackerContext> dbFactory)
        {
            this.dbFactory = dbFactory;
        }

        public string GetTranslationOrEmpty(string key, long? languageTemplateId = null)
        {
            return Translate(key, languageTemplateId) ?? string.Empty;
        }

        public string GetTranslationOrKey(string key, long? languageTemplateId)
        {
            return Translate(key, languageTemplateId) ?? key;
        }

        public string GetTranslationOrDefault(string key, string defaultValue, long languageTemplateId)
        {
            return Translate(key, languageTemplateId) ?? defaultValue;
        }

        public string GetOrgTranslationOrEmpty(string key, long orgId)
        {
            return GetTranslationOrEmpty(key, OrganizationTemplateId(orgId));
        }

        public string GetLocalizedString(long languageTemplateId, string key)
        {
            return GetTranslationOrKey(key, languageTemplateId);
        }

        /// <summary>
        /// Each heading translated (or left as it is when there is none), joined with ",".
        /// </summary>
        public string TranslateHeadings(IEnumerable<string> headings, long orgId, long? languageTemplateId = null)
        {
            var templateId = languageTemplateId ?? OrganizationTemplateId(orgId);
            return string.Join(",", headings.Select(h => GetTranslationOrKey(h, templateId)));
        }

        /// <summary>
        /// Null when the key has neither a value in the template nor a default value.
        /// </summary>
        private string Translate(string key, long? languageTemplateId)
        {
            using var db = dbFactory();
            return db.CustomStringValues.Where(v => v.CustomStringName.Name == key && v.LanguageTemplateId == languageTemplateId).Select(v => v.Value).FirstOrDefault()
                   ?? db.CustomStringNames.Where(n => n.Name == key).Select(n => n.DefaultValue).FirstOrDefault();
        }

        private long? OrganizationTemplateId(long orgId)
        {
            using var db = dbFactory();
            return db.OrganizationLanguageTemplates.Where(t => t.OrganizationId == orgId && t.IsActive)
                     .OrderByDescending(t => t.IsDefault).ThenBy(t => t.Id)
                     .Select(t => (long?)t.LanguageTemplateId).FirstOrDefault();
        }
    }
}
