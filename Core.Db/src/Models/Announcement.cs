namespace Core.Db.Models
{
    /// <summary>
    /// Announcement shown on the software update page.
    /// </summary>
    public class Announcement
    {
        public long Id { get; set; }
    }
}
