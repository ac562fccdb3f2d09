namespace Core.Db.Models
{
    /// <summary>
    /// Category of a medium, offered per organization.
    /// </summary>
    public class MediaCategory
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public ICollection<MediaCategoryOrganization> Organizations { get; set; }
    }
}
