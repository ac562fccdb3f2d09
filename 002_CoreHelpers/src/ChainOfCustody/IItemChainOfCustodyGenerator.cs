using Core.Db.Models;

namespace Core.Helpers.ChainOfCustody
{
    /// <summary>
    /// The chain of custody of an item.
    /// </summary>
    public interface IItemChainOfCustodyGenerator
    {
        IQueryable<ChainOfCustodyViewModel> GetChainOfCustody(long itemId);
        IEnumerable<ChainOfCustodyViewModel> GetLatestChainOfCustody(long itemId);
        Task<List<ChainOfCustodyViewModel>> GetChainOfCustodyFull(long itemId, long selectedOrganizationId, long userIdForFormatting, long? languageTemplateId);
        Task<ChainOfCustodyViewModel> GetLatestChainOfCustodyFull(long itemId, long selectedOrganizationId, long userIdForFormatting, long? languageTemplateId);
    }
}
