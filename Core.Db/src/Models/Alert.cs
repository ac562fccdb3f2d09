namespace Core.Db.Models
{
    /// <summary>
    /// Alert row (the Alerts table).
    /// </summary>
    public class Alert
    {
        public long Id { get; set; }
    }
}
