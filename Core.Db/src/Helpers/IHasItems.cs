/*
 * Entity carrying a settable collection of item view models.
 */
using Core.Db.Mongo;
using System.Collections.Generic;

namespace Core.Db.Helpers
{
    public interface IHasItems : IEntity
    {
        ICollection<ItemViewModel> Items { get; set; }
    }
}
