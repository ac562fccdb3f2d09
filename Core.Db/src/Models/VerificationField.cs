namespace Core.Db.Models
{
    /// <summary>
    /// A field that can be verified.
    /// </summary>
    public class VerificationField
    {
        public long Id { get; set; }
    }
}
