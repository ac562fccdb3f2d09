/*
 * Exposes form data entries, their count, and the entity name.
 */
using System.Collections.Generic;

namespace Core.Db.Mongo;

public interface ICustomData
{
    IEnumerable<FormDatumMongo> FormData { get; }
    int FormDataAmount { get; }
    string EntityName { get; }
}
