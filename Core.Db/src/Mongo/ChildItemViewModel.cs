namespace Core.Db.Mongo
{
    /// <summary>
    /// A lightweight reference to an item, built by ItemViewModel.AsReference.
    /// </summary>
    public class ChildItemViewModel
    {
        public long Id { get; set; }
        public string Description { get; set; }
        public long SequentialOrgId { get; set; }
        /// <summary>
        /// Dotted form ("5.2"); references written before it was added have none.
        /// </summary>
        public string SequentialCaseId { get; set; }
    }
}
