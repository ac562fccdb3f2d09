/*
 * Owned entity that also reports office, model type, and restriction flags.
 */
using Core.Db.Models;
using Core.Db.Mongo;

namespace Core.Db.Helpers;

public interface ICLPEntity : IEntity, IHasOwner
{
    long OfficeId { get; }
    ModelType ModelType { get; }

    bool CanBeRestricted { get; }

    bool IsForbidden { get; set; }
}
