using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;

namespace Core.Helpers.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Cuts the list into consecutive chunks of at most size elements, in order.
        /// </summary>
        public static IEnumerable<List<T>> Split<T>(this List<T> source, int size)
        {
            for (var i = 0; i < source.Count; i += size)
            {
                yield return source.GetRange(i, Math.Min(size, source.Count - i));
            }
        }

        /// <summary>
        /// Adds the entity, or, when a row with the same key values exists, copies the entity's
        /// values onto that row and hands it back through entity. The key expression is an anonymous
        /// object of the properties to match on, e.g. x => new { x.EntityId, x.Value }.
        /// </summary>
        public static void AddOrUpdate<T>(this DbSet<T> set, ref T entity, Expression<Func<T, object>> key) where T : class
        {
            var members = ((NewExpression)key.Body).Arguments.Cast<MemberExpression>().Select(m => m.Member.Name);
            var parameter = Expression.Parameter(typeof(T), "x");
            Expression match = null;
            foreach (var name in members)
            {
                var value = typeof(T).GetProperty(name).GetValue(entity);
                var property = Expression.Property(parameter, name);
                var equal = Expression.Equal(property, Expression.Constant(value, property.Type));
                match = match == null ? equal : Expression.AndAlso(match, equal);
            }
            var existing = set.FirstOrDefault(Expression.Lambda<Func<T, bool>>(match, parameter));
            if (existing == null)
            {
                set.Add(entity);
                return;
            }
            foreach (var property in set.Entry(existing).Properties.Where(p => !p.Metadata.IsPrimaryKey() && !p.Metadata.IsShadowProperty()))
            {
                property.CurrentValue = property.Metadata.PropertyInfo.GetValue(entity);
            }
            entity = existing;
        }
    }
}
