namespace Core.Helpers.Auto_Disposition
{
    /// <summary>
    /// Finds the auto-disposition reviewers of an office.
    /// </summary>
    public interface IOfficeAutoDispositionReviewerHelper
    {
        Task<List<string>> GetOrgAutoDispoReviewersEmails(long orgId, long officeId);
    }
}
