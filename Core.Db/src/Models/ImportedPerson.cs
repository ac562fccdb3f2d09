namespace Core.Db.Models
{
    /// <summary>
    /// A person row written by the importer.
    /// </summary>
    public class ImportedPerson
    {
        public long Id { get; set; }
    }
}
