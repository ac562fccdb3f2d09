namespace Core.Db.Models
{
    /// <summary>
    /// Language template that custom strings, exports and user settings point at.
    /// </summary>
    public class LanguageTemplate
    {
        public long Id { get; set; }
    }
}
