/*
 * Entity carrying a settable collection of case view models.
 */
using Core.Db.Mongo;
using System.Collections.Generic;

namespace Core.Db.Helpers
{
    public interface IHasCases : IEntity
    {
        ICollection<CaseViewModel> Cases { get; set; }
    }
}
