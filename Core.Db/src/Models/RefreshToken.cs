namespace Core.Db.Models
{
    /// <summary>
    /// A refresh token issued at sign-in.
    /// </summary>
    public class RefreshToken
    {
        public long Id { get; set; }
    }
}
