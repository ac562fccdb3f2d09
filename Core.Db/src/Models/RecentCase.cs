namespace Core.Db.Models
{
    /// <summary>
    /// A case that a user opened recently.
    /// </summary>
    public class RecentCase
    {
        public long Id { get; set; }
    }
}
