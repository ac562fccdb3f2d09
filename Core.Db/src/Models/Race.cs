namespace Core.Db.Models
{
    /// <summary>
    /// Race of a person.
    /// </summary>
    public class Race
    {
        public long Id { get; set; }
    }
}
