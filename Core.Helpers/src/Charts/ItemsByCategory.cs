namespace Core.Helpers.Charts
{
    /// <summary>
    /// One chart slice: a label and its item count.
    /// </summary>
    public class ItemsByCategory
    {
        public string Label { get; set; }
        public long Value { get; set; }
        public string Color { get; set; }
    }
}
