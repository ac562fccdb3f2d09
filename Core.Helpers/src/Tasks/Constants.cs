namespace Core.Helpers.Tasks
{
    /// <summary>
    /// Translation keys of the system notes that task attachments write, and the Mongo projections
    /// they read items with.
    /// </summary>
    public static class Constants
    {
        public const string CASE = "Case";
        public const string CASES = "Cases";
        public const string ITEM = "Item";
        public const string ITEMS = "Items";
        public const string PERSON = "Person";
        public const string PEOPLE = "People";
        public const string ENTITIES = "Entities";
        public const string ATTACH = "Attach";
        public const string ATTACHED = "Attached";
        public const string DETACH = "Detach";
        public const string DETACHED = "Detached";
        public const string TASK = "Task";

        public static class MongoProjectDefinitions
        {
            /// <summary>
            /// Leaves the serialization info and drug sections of an item document out.
            /// </summary>
            public const string HIDESERIALIZATIONINFOANDDRUG = "{ SerializationInfo: 0, Drug: 0 }";
        }
    }
}
