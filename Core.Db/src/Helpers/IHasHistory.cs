using System;

namespace Core.Db.Helpers
{
    /// <summary>
    /// Sql classes with match in mongo should implement this interface
    /// </summary>
    public interface IHasHistory : IEntity
    {
        /// <summary>
        /// Creation and last update times; UpdatedDateTime stays null until the first update.
        /// </summary>
        DateTimeOffset CreateDateTime { get; set; }

        DateTimeOffset? UpdatedDateTime { get; set; }
    }
}
