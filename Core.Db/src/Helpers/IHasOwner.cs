/*
 * Exposes an owner id that may be null; ICLPEntity builds on it.
 */
namespace Core.Db.Helpers
{
    public interface IHasOwner
    {
        public long? OwnerId { get; }
    }
}
