/*
 * Rewrites the entity id on indexed notes of one note type.
 */
using System.Threading.Tasks;
using Core.Db.Models;

namespace Core.Db.ElasticSearch;

public interface INoteEsUpdateHelper
{
    Task UpdateEntityId(long oldEntityId, long newEntityId, NoteTypeEnum noteType);
}
