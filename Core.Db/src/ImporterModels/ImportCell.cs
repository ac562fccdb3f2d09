namespace Core.Db.ImporterModels
{
    /// <summary>
    /// One cell of an imported sheet, as TrackerImportContext bulk inserts it.
    /// </summary>
    public class ImportCell
    {
        public long Id { get; set; }
    }
}
