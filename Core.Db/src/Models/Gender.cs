namespace Core.Db.Models
{
    /// <summary>
    /// Gender of a person.
    /// </summary>
    public class Gender
    {
        public long Id { get; set; }
    }
}
