/*
 * Holds one sign-in event as flat text columns plus an offset timestamp, with no link to a User
 * row; the user is kept only as Username text.
 */
namespace Core.Db.Models
{
    /// <summary>
    /// One sign-in event.
    /// </summary>
    public class LoginLog
    {
        public long Id { get; set; }
        public string Event { get; set; }
        public string Description { get; set; }
        public DateTimeOffset Date { get; set; }
        public string Origin { get; set; }
        public string UserAgent { get; set; }
        public string Username { get; set; }
        public string ClientId { get; set; }
        public string AcceptLanguage { get; set; }
    }
}
