/*
 * Declares cached lookups that turn ids into display names or small records, with location, user
 * and user group lookups also keyed by organization, one reverse lookup from name to id, a bulk
 * person load, and async invalidation of cached item view models.
 */
using Core.Db.Models;

namespace Core.Helpers.Automapper
{
    /// <summary>
    /// Cached lookups of names and small records that the converters and helpers read often.
    /// </summary>
    public interface IDataCache
    {
        void AddPersonCache(List<long> peopleIds);
        PersonNamesContainer ItemSearchPerson(long personId);
        CaseCacheViewModel GetCaseForItem(long id);
        string GetCategory(long id);
        string GetCustodyReason(long id);
        string GetDispositionAuthAction(long id);
        /// <summary>
        /// The one lookup keyed by name instead of id, giving back the disposition action's id.
        /// </summary>
        long GetDispositionAuthActionId(string name);
        string GetDispositionAuthSecondaryAction(long id);
        string GetDispositionAuthStatus(long id);
        CustomFormCache GetFormCustomFields(long formId);
        LocationCache GetLocation(long id, long orgId);
        string GetOfficeName(long id);
        Office GetOfficeWithOrg(long id);
        string GetStatus(long id);
        string GetUser(long id, long orgId);
        string GetUserGroupName(long id, long orgId);
        Task InvalidateItemViewModel(long itemId);
        Task InvalidateItemViewModels(IEnumerable<long> itemIds);
    }
}
