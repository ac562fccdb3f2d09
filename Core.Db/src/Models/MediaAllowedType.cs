namespace Core.Db.Models
{
    /// <summary>
    /// A media type that an organization allows for uploads.
    /// </summary>
    public class MediaAllowedType
    {
        public long Id { get; set; }
        public long OrganizationId { get; set; }
    }
}
