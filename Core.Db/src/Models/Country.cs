namespace Core.Db.Models
{
    /// <summary>
    /// Country of an address.
    /// </summary>
    public class Country
    {
        public long Id { get; set; }
    }
}
