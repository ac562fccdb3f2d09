namespace Core.Db.Models
{
    /// <summary>
    /// Status of a verification.
    /// </summary>
    public class VerificationStatus
    {
        public long Id { get; set; }
    }
}
