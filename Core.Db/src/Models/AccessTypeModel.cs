namespace Core.Db.Models
{
    /// <summary>
    /// Access type row (table AccessTypeModels) that the ACL rules point at.
    /// </summary>
    public class AccessTypeModel
    {
        public long Id { get; set; }
    }
}
