namespace Core.Db.Models
{
    /// <summary>
    /// Signature settings that an organization points at through SignatureConfigurationId.
    /// </summary>
    public class SignatureConfiguration
    {
        public long Id { get; set; }
    }
}
