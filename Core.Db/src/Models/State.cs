namespace Core.Db.Models
{
    /// <summary>
    /// State of an address.
    /// </summary>
    public class State
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }
}
