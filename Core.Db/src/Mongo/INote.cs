/*
 * Same members as Models.INote, plus a settable Id from IEntity.
 */
using Core.Db.Helpers;
using Core.Db.Models;

namespace Core.Db.Mongo;

public interface INote : IEntity
{
    long EntityId { get; }
    NoteTypeEnum NoteType { get; }
    long OfficeId { get; }
}
