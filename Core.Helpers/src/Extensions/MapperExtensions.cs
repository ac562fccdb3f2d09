using AutoMapper;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Extensions
{
    public static class MapperExtensions
    {
        /// <summary>
        /// The mapping option under which AutoMapItems hands the condense flag to the converters.
        /// </summary>
        public const string CondenseResults = "CondenseResults";

        /// <summary>
        /// Maps each item, up to maxDegreeOfParallelism at a time, keeping the order of the source.
        /// condenseResults is passed to the converters in the mapping options.
        /// </summary>
        public static async Task<List<TDest>> AutoMapItems<TSrc, TDest>(this IMapper mapper, List<TSrc> source, bool condenseResults = true, int maxDegreeOfParallelism = 1)
        {
            var result = new TDest[source.Count];
            await Parallel.ForEachAsync(Enumerable.Range(0, source.Count),
                new ParallelOptions { MaxDegreeOfParallelism = maxDegreeOfParallelism },
                (i, _) =>
                {
                    result[i] = mapper.Map<TSrc, TDest>(source[i], opts => opts.Items[CondenseResults] = condenseResults);
                    return ValueTask.CompletedTask;
                });
            return result.ToList();
        }

        public static Task<List<TDest>> AutoMap<TSrc, TDest>(this IMapper mapper, List<TSrc> source, int maxDegreeOfParallelism = 1)
        {
            return mapper.AutoMapItems<TSrc, TDest>(source, true, maxDegreeOfParallelism);
        }

        public static Task<List<TDest>> AutoMapDoNotCondense<TSrc, TDest>(this IMapper mapper, List<TSrc> source)
        {
            return mapper.AutoMapItems<TSrc, TDest>(source, false);
        }

        /// <summary>
        /// The documents that the find returns, mapped to TDest.
        /// </summary>
        public static MappedFind<TDest> ProjectTo<TDest>(this IFindFluent<BsonDocument, BsonDocument> find, IMapper mapper)
        {
            return new MappedFind<TDest>(find, mapper);
        }
    }

    /// <summary>
    /// A find whose documents are mapped when it is read.
    /// </summary>
    public class MappedFind<TDest>
    {
        private readonly IFindFluent<BsonDocument, BsonDocument> find;
        private readonly IMapper mapper;

        public MappedFind(IFindFluent<BsonDocument, BsonDocument> find, IMapper mapper)
        {
            this.find = find;
            this.mapper = mapper;
        }

        public async Task<List<TDest>> ToListAsync()
        {
            var documents = await find.ToListAsync();
            return documents.Select(d => mapper.Map<BsonDocument, TDest>(d)).ToList();
        }
    }
}
