/*
 * Wraps a mapper and a sequence so that the destination type is chosen later; nothing is mapped
 * until ProjectToListAsync is called, and each call enumerates the source again.
 */
using AutoMapper;

namespace Core.Helpers.Automapper
{
    public static class MapperSourceExtensions
    {
        /// <summary>
        /// Starts a mapping of the given items: mapper.From(items).ProjectToListAsync&lt;TDest&gt;().
        /// </summary>
        public static MappingSource<TSrc> From<TSrc>(this IMapper mapper, IEnumerable<TSrc> source)
        {
            return new MappingSource<TSrc>(mapper, source);
        }
    }

    /// <summary>
    /// Items waiting to be mapped.
    /// </summary>
    public class MappingSource<TSrc>
    {
        private readonly IMapper mapper;
        private readonly IEnumerable<TSrc> source;

        public MappingSource(IMapper mapper, IEnumerable<TSrc> source)
        {
            this.mapper = mapper;
            this.source = source;
        }

        public Task<List<TDest>> ProjectToListAsync<TDest>()
        {
            // Maps on the calling thread in source order, so the returned task is already
            // complete.
            return Task.FromResult(source.Select(s => mapper.Map<TSrc, TDest>(s)).ToList());
        }
    }
}
