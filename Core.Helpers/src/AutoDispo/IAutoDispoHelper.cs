/*
 * Declares the two auto-disposition calls: whether an organization has it on, and the list of
 * errors for a case.
 */
using Core.Db.Mongo;

namespace Core.Helpers.AutoDispo
{
    /// <summary>
    /// Auto-disposition settings and case checks.
    /// </summary>
    public interface IAutoDispoHelper
    {
        Task<bool> IsAutoDispositionOn(long orgId);
        Task<List<string>> VerifyCase(CaseViewModelList caseViewModel, long orgId, long languageTemplateId, bool checkReviewDate, bool checkItems);
    }
}
