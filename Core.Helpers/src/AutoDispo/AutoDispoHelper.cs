using Core.Db;
using Core.Db.Mongo;
using Core.Helpers.Translations;
using Microsoft.EntityFrameworkCore;

namespace Core.Helpers.AutoDispo
{
    /// <summary>
    /// Reads the organization's auto-disposition switch and checks a case before its review date
    /// is saved.
    /// </summary>
    public class AutoDispoHelper : IAutoDispoHelper
    {
        private readonly Func<TrackerContext> _dbFactory;
        private readonly ITranslationsHelperBase _translationsHelperBase;

        public AutoDispoHelper(Func<TrackerContext> dbFactory, ITranslationsHelperBase translationsHelperBase)
        {
            _dbFactory = dbFactory;
            _translationsHelperBase = translationsHelperBase;
        }

        /// <summary>
        /// False for an organization that does not exist.
        /// </summary>
        public async Task<bool> IsAutoDispositionOn(long orgId)
        {
            using var db = _dbFactory();
            return await db.Organizations.Where(o => o.Id == orgId).Select(o => o.IsAutoDispositionOn).SingleOrDefaultAsync();
        }

        /// <summary>
        /// The translated errors of the case; an empty list when it passes. The review date must
        /// be set and not before today (UTC); with checkItems the case must hold items.
        /// </summary>
        public async Task<List<string>> VerifyCase(CaseViewModelList caseViewModel, long orgId, long languageTemplateId, bool checkReviewDate, bool checkItems)
        {
            var errors = new List<string>();

            if (checkReviewDate && (caseViewModel.ReviewDate == null || caseViewModel.ReviewDate.Value < DateTime.UtcNow.Date))
            {
                errors.Add(_translationsHelperBase.GetTranslationOrDefault("AUTO_DISPO.REVIEW_DATE_IN_PAST", "Review Date cannot be in the past", languageTemplateId));
            }

            if (checkItems && !caseViewModel.Items.Any())
            {
                errors.Add(_translationsHelperBase.GetTranslationOrDefault("AUTO_DISPO.CASE_HAS_NO_ITEMS", "Case has no items", languageTemplateId));
            }

            return errors;
        }
    }
}
