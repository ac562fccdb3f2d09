namespace Core.Helpers.Relationships
{
    /// <summary>
    /// Reads item-sharing relationships between organizations.
    /// </summary>
    public interface IOrganizationItemSharingHelper
    {
        Task<ICollection<long>> GetActiveOrganizationIds(long orgId);
    }
}
