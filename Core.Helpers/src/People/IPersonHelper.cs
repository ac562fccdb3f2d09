using Core.Db.Mongo;

namespace Core.Helpers.People
{
    /// <summary>
    /// Reads people of an organization.
    /// </summary>
    public interface IPersonHelper
    {
        Task<List<PersonViewModelList>> GetPeopleViewModelList(long orgId, long[] ids);
    }
}
