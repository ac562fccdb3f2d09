namespace Core.Db.Mongo
{
    /// <summary>
    /// This structure contains the data returned by the Person iterator collection.
    /// </summary>
    public class MongoPersonAndUserIds
    {
        public long PersonId { get; set; }
        public long? UserId { get; set; }
    }
}
