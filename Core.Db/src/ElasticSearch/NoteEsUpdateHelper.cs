/*
 * Repoints indexed notes from one entity to another with a single server-side update-by-query:
 * notes whose EntityId and NoteType both match are rewritten in place, so nothing is read back
 * into the application.
 */
using AutoMapper;
using Core.Db.Models;
using Nest;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Core.Db.ElasticSearch
{
    public class NoteEsUpdateHelper : EsUpdateHelper<NoteViewModelES>, INoteEsUpdateHelper
    {
        public NoteEsUpdateHelper(IElasticSearchConfig elasticSearchConfig, IMapper mapper) : base(elasticSearchConfig, mapper)
        {
        }

        public async Task UpdateEntityId(long oldEntityId, long newEntityId, NoteTypeEnum noteType)
        {
            // The new id travels as a script parameter, which keeps the script source constant so
            // Elasticsearch can reuse its compiled form across calls.
            var scriptParams = new Dictionary<string, object>
            {
                { "entityId", newEntityId }
            };

            var client = GetESClient();
            await client.UpdateByQueryAsync<NoteViewModelES>(uq => uq
                    .Query(q => q
                        .Term(f => f.EntityId, oldEntityId) &&
                        q.Term(x => x.NoteType, noteType))
                    .Script(s => s
                        .Source($"ctx._source.EntityId = params.entityId;")
                        .Params(scriptParams))
                );
        }
    }
}
