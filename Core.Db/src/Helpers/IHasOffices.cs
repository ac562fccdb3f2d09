/*
 * Entity carrying a settable collection of Office records.
 */
using Core.Db.Models;
using System.Collections.Generic;

namespace Core.Db.Helpers
{
    public interface IHasOffices : IEntity
    {
        ICollection<Office> Offices { get; set; }
    }
}
