namespace Core.Db.Models
{
    /// <summary>
    /// Item status (Checked In, Checked Out, Disposed, ...).
    /// </summary>
    public class ItemStatus
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }
}
