namespace Core.Db.Models
{
    /// <summary>
    /// Reason given for a check out or a transition, offered per organization.
    /// </summary>
    public class CheckOutReason
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public ICollection<CheckOutReasonOrganization> Organizations { get; set; }
    }
}
