/*
 * Turns a sort key and a direction from the client into an ordered query for each entity type.
 * Each typed Sort lower-cases the key and maps the keys it knows to a strongly typed key
 * expression for the private Sort helper, which picks OrderBy or OrderByDescending. Unknown keys
 * fall to a fixed default column, or for Tsk and Project go to SortBy, which passes the key text
 * to System.Linq.Dynamic.Core. TwoSort appends a secondary order to an already ordered Tsk query
 * through ThenSort or the reflection-based ThenSortBy. Query filters any organization-owned set by
 * organization id.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System.Reflection;
using Core.Db;
using Core.Db.Helpers;
using Core.Db.Models;
using Microsoft.EntityFrameworkCore;

namespace Core.Helpers.Extensions
{
    public static class QueryableEx
    {
        /// <summary>
        /// Adds nothing itself; it lets a caller pick the mapping at runtime by passing one of the
        /// typed overloads below, or any function of the same shape, as sortFunc.
        /// </summary>
        public static IQueryable<T> Sort<T>(this IQueryable<T> query,
            Func<IQueryable<T>, string, bool, IQueryable<T>> sortFunc, string orderBy, bool orderByAsc)
        {
            return sortFunc(query, orderBy, orderByAsc);
        }

        /// <summary>
        /// Keys match case-insensitively, and a "search." key orders by a column of a related
        /// entity. A null orderBy throws at ToLower here, because unlike the Tsk, Project and
        /// NoteTask overloads this one substitutes no default.
        /// </summary>
        public static IQueryable<Disposal> Sort(this IQueryable<Disposal> query, string orderBy, bool orderByAsc)
        {
            switch (orderBy.ToLower())
            {
                case "search.disposedby":
                    return query.Sort(d => d.DisposedBy.LastName, orderByAsc);
                case "search.method":
                    return query.Sort(d => d.Method.Name, orderByAsc);
                case "notes":
                    return query.Sort(d => d.Notes, orderByAsc);
                case "actualdisposeddate":
                    return query.Sort(d => d.ActualDisposedDate, orderByAsc);
                case "itemscount":
                    // Orders by how many item ids a record holds; the ! only silences the
                    // compiler's null warning and adds no runtime check.
                    return query.Sort(d => d.ItemIds!.Count, orderByAsc);
                default:
                    return query.Sort(d => d.Date, orderByAsc);
            }
        }

        public static IQueryable<CheckIn> Sort(this IQueryable<CheckIn> query, string orderBy, bool orderByAsc)
        {
            switch (orderBy.ToLower())
            {
                case "search.returnedby":
                    // Orders by the stored name text, whereas the checked-in-by key goes through
                    // the related user's last name.
                    return query.Sort(d => d.ReturnedByName, orderByAsc);
                case "search.checkedinby":
                    return query.Sort(d => d.CheckedInBy.LastName, orderByAsc);
                case "search.location":
                    return query.Sort(d => d.Location.Name, orderByAsc);
                case "notes":
                    return query.Sort(d => d.Notes, orderByAsc);
                case "itemscount":
                    return query.Sort(d => d.ItemIds!.Count, orderByAsc);
                default:
                    return query.Sort(d => d.Date, orderByAsc);
            }
        }

        public static IQueryable<CheckOut> Sort(this IQueryable<CheckOut> query, string orderBy, bool orderByAsc)
        {
            switch (orderBy.ToLower())
            {
                case "search.takenby":
                    return query.Sort(d => d.TakenByName, orderByAsc);
                case "search.checkedoutby":
                    return query.Sort(d => d.CheckedOutBy.LastName, orderByAsc);
                case "search.reason":
                    return query.Sort(d => d.Reason.Name, orderByAsc);
                case "notes":
                    return query.Sort(d => d.Notes, orderByAsc);
                case "expectedreturndate":
                    return query.Sort(d => d.ExpectedReturnDate, orderByAsc);
                case "itemscount":
                    return query.Sort(d => d.ItemIds!.Count, orderByAsc);
                default:
                    return query.Sort(d => d.Date, orderByAsc);
            }
        }

        public static IQueryable<Move> Sort(this IQueryable<Move> query, string orderBy, bool orderByAsc)
        {
            switch (orderBy.ToLower())
            {
                case "search.movedby":
                    return query.Sort(d => d.MovedBy.LastName, orderByAsc);
                case "search.location":
                    return query.Sort(d => d.Location.Name, orderByAsc);
                case "notes":
                    return query.Sort(d => d.Notes, orderByAsc);
                case "itemscount":
                    return query.Sort(d => d.ItemIds!.Count, orderByAsc);
                default:
                    return query.Sort(d => d.Date, orderByAsc);
            }
        }

        public static IQueryable<Transfer> Sort(this IQueryable<Transfer> query, string orderBy, bool orderByAsc)
        {
            switch (orderBy.ToLower())
            {
                case "search.transferredfrom":
                    return query.Sort(d => d.TransferredFromName, orderByAsc);
                case "search.transferredto":
                    return query.Sort(d => d.TransferredToName, orderByAsc);
                case "notes":
                    return query.Sort(d => d.Notes, orderByAsc);
                case "itemscount":
                    return query.Sort(d => d.ItemIds!.Count, orderByAsc);
                default:
                    return query.Sort(d => d.Date, orderByAsc);
            }
        }

        public static IQueryable<Medium> Sort(this IQueryable<Medium> query, string orderBy, bool orderByAsc)
        {
            switch (orderBy.ToLower())
            {
                case "oldname":
                    return query.Sort(m => m.OldName, orderByAsc);
                case "size":
                    return query.Sort(m => m.Size, orderByAsc);
                case "hash":
                    return query.Sort(m => m.Hash, orderByAsc);
                case "search.uploadusername":
                    return query.Sort(m => m.UploadUser.LastName, orderByAsc);
                case "uploaddate":
                    return query.Sort(m => m.UploadDate, orderByAsc);
                case "search.mediacategoryname":
                    return query.Sort(m => m.MediaCategory.Name, orderByAsc);
                case "mediatypename":
                    return query.Sort(m => m.MediaType, orderByAsc);
                case "description":
                    return query.Sort(m => m.Description, orderByAsc);
                default:
                    // The default inverts the direction, so with orderByAsc true it sorts Active
                    // descending. Since false orders before true, active media then come first,
                    // and a false flag puts inactive ones first.
                    return query.Sort(m => m.Active, !orderByAsc);
            }
        }

        public static IQueryable<Tsk> Sort(this IQueryable<Tsk> query, string orderBy, bool orderByAsc)
        {
            // A null or empty key becomes "id", so it reaches SortBy as the dynamic expression "id
            // ascending" or "id descending".
            orderBy = string.IsNullOrEmpty(orderBy) ? "id" : orderBy;
            switch (orderBy.ToLower())
            {
                case "lastactiondate":
                case "lastaction":
                    // Tasks that were never updated sort by their creation date, so every task has
                    // a usable key.
                    return query.Sort(t => t.DateUpdated ?? t.DateCreated, orderByAsc);
                case "user_id":
                case "user":
                case "createdbyname":
                    return query.Sort(t => t.User.LastName, orderByAsc);
                case "taskstate":  
                    // Closed tasks get key 1 and all others 0, so ascending order lists tasks that
                    // aren't closed first.
                    return query.Sort(t => t.Status == TskStatus.Closed ? 1 : 0, orderByAsc);
                case "status":
                    return query.Sort(t => t.Status, orderByAsc);
                default:
                    // Any key not listed here goes unchanged into the dynamic ordering text that
                    // SortBy builds.
                    return query.SortBy(orderBy, orderByAsc);
            }
        }

        public static IQueryable<Project> Sort(this IQueryable<Project> query, string orderBy, bool orderByAsc)
        {
            orderBy = string.IsNullOrEmpty(orderBy) ? "id" : orderBy;
            switch (orderBy.ToLower())
            {
                case "projectstatus":
                    // Orders by the status id value, not by a status name.
                    return query.Sort(t => t.ProjectStatusId, orderByAsc);
                case "projecttype":
                    return query.Sort(t => t.ProjectType.Name, orderByAsc);
                default:
                    return query.SortBy(orderBy, orderByAsc);
            }
        }

        /// <summary>
        /// Takes an IOrderedQueryable because it only appends a tie-breaker to an order the caller
        /// has already applied; it can't start an ordering.
        /// </summary>
        public static IQueryable<Tsk> TwoSort(this IOrderedQueryable<Tsk> query, string orderBy, bool orderByAsc)
        {
            // A fixed culture makes the upper-casing of the first character independent of the
            // thread's current culture.
            var textInfo = new CultureInfo("en-US", false).TextInfo;

            // This substitution has to come before the indexing below, because orderBy[0] throws
            // on an empty string.
            orderBy = string.IsNullOrEmpty(orderBy) ? "id" : orderBy;

            // Capitalising the first letter matters only for the default branch. Reflection in
            // ThenSortBy is case-sensitive, so "duedate" becomes "Duedate" while "DueDate" keeps
            // its casing. That matches only a property spelled with that exact casing. Other keys
            // are lower-cased again before matching.
            orderBy = textInfo.ToUpper(orderBy[0]) + orderBy.Substring(1);

            switch (orderBy.ToLower())
            {
                case "user_id":
                case "user":
                    return query.ThenSort(t => t.User.LastName, orderByAsc);

                case "createdbyname":
                    return query.ThenSort(t => t.User.Email, orderByAsc);

                case "lastactiondate":
                case "lastaction":
                    return query.ThenSort(t => t.DateUpdated ?? t.DateCreated, orderByAsc);

                case "tasktype":
                    return query.ThenSort(t => t.TaskTemplate.TaskType, orderByAsc);

                case "tasksubtype":
                    return query.ThenSort(t => t.TaskTemplate.TaskSubType, orderByAsc);

                case "datecreated":
                    return query.ThenSort(t => t.DateCreated, orderByAsc);

                case "status_id":
                    return query.ThenSort(t => t.Status, orderByAsc);

                case "tasknumber":
                    return query.ThenSort(t => t.TaskNumber, orderByAsc);

                case "taskstate":
                    return query.ThenSort(t => t.Status == TskStatus.Closed ? 1 : 0, orderByAsc);

                case "duedate":
                    return query.ThenSort(t => t.DueDate, orderByAsc);

                default:
                    // Keys not listed reach reflection with the first letter upper-cased, so "id"
                    // resolves as "Id".
                    return query.ThenSortBy(orderBy, orderByAsc);
            }
        }

        /// <summary>
        /// Both "id" and any unknown key order by Id, and a null or empty key is handled before
        /// ToLower.
        /// </summary>
        public static IQueryable<NoteTask> Sort(this IQueryable<NoteTask> query, string orderBy, bool orderByAsc)
        {
            orderBy = string.IsNullOrEmpty(orderBy) ? "id" : orderBy;
            switch (orderBy.ToLower())
            {
                case "id":
                    return query.Sort(n => n.Id, orderByAsc);
                case "tskid":
                    return query.Sort(n => n.TskId, orderByAsc);
                case "text":
                    return query.Sort(n => n.Text, orderByAsc);
                case "date":
                    return query.Sort(n => n.Date, orderByAsc);
                case "user":
                case "userid":
                    return query.Sort(n => n.User.LastName, orderByAsc);
                case "entityid":
                    return query.Sort(n => n.EntityId, orderByAsc);
                default:
                    return query.Sort(n => n.Id, orderByAsc);
            }
        }

        /// <summary>
        /// Each call starts a new primary ordering, so applied to an already ordered query it
        /// replaces the earlier order rather than refining it; ThenSort is the way to add a second
        /// key.
        /// </summary>
        private static IQueryable<TEntity> Sort<TEntity, TKey>(
            this IQueryable<TEntity> query,
            Expression<Func<TEntity, TKey>> expr, bool orderByAsc)
        {
            return orderByAsc ? query.OrderBy(expr) : query.OrderByDescending(expr);
        }

        /// <summary>
        /// Requires an ordered query so ThenBy and ThenByDescending can add a tie-breaker after the
        /// existing order.
        /// </summary>
        private static IOrderedQueryable<TEntity> ThenSort<TEntity, TKey>(
            this IOrderedQueryable<TEntity> query,
            Expression<Func<TEntity, TKey>> expr, bool orderByAsc)
        {
            return orderByAsc ? query.ThenBy(expr) : query.ThenByDescending(expr);
        }

        /// <summary>
        /// Builds the ordering as text for Dynamic LINQ: propertyName "DueDate" with asc false
        /// gives "DueDate descending". The name goes into that text as given.
        /// </summary>
        public static IQueryable<TEntity> SortBy<TEntity>(this IQueryable<TEntity> source, string propertyName,
            bool asc)
        {
            var dir = $"{propertyName} {(asc ? "ascending" : "descending")}";

            return source.OrderBy(dir);
        }

        /// <summary>
        /// Builds the expression tree for source.ThenBy(p =&gt; p.Property) by hand, so the
        /// property is chosen at runtime. GetProperty is case-sensitive and returns null when
        /// nothing matches, and MakeMemberAccess then throws rather than skipping the sort.
        /// </summary>
        public static IQueryable<TEntity> ThenSortBy<TEntity>(this IQueryable<TEntity> source, string propertyName,
            bool asc)
        {
            var methodName = asc ? "ThenBy" : "ThenByDescending";
            var type = typeof(TEntity);
            var property = type.GetProperty(propertyName);
            var parameter = Expression.Parameter(type, "p");
            var propertyAccess = Expression.MakeMemberAccess(parameter, property);
            var orderByExp = Expression.Lambda(propertyAccess, parameter);
            // The generic arguments, entity type and property type, select Queryable.ThenBy or
            // ThenByDescending. Quote wraps the lambda because those methods take an expression,
            // not a delegate. The call only fits when source's expression is already an ordered
            // query, which TwoSort ensures.
            var resultExp = Expression.Call(typeof(Queryable), methodName, new[] { type, property.PropertyType },
                source.Expression, Expression.Quote(orderByExp));

            // Only wraps the new expression in a query; nothing runs against the database until it
            // is enumerated.
            return source.Provider.CreateQuery<TEntity>(resultExp);
        }

        /// <summary>
        /// The IDbEntity constraint is what makes OrganizationId available, so any entity type
        /// implementing it can be scoped to one organization with a single call.
        /// </summary>
        public static IQueryable<TEntity> Query<TEntity>(this DbContext context, long orgId) where TEntity : class, IDbEntity
        {
            return context.Set<TEntity>().Where(e => e.OrganizationId == orgId);
        }

        /// <summary>
        /// As with the transaction overloads, a null orderBy throws at ToLower, and an unknown key
        /// falls back to ordering by Id.
        /// </summary>
        public static IQueryable<LoginLog> Sort(this IQueryable<LoginLog> query, string orderBy, bool orderByAsc)
        {
            switch (orderBy.ToLower())
            {
                case "event":
                    return query.Sort(m => m.Event, orderByAsc);
                case "description":
                    return query.Sort(m => m.Description, orderByAsc);
                case "date":
                    return query.Sort(m => m.Date, orderByAsc);
                case "origin":
                    return query.Sort(m => m.Origin, orderByAsc);
                case "useragent":
                    return query.Sort(m => m.UserAgent, orderByAsc);
                case "username":
                    return query.Sort(m => m.Username, orderByAsc);
                case "clientid":
                    return query.Sort(m => m.ClientId, orderByAsc);
                case "acceptlanguage":
                    return query.Sort(m => m.AcceptLanguage, orderByAsc);
                default:
                    return query.Sort(m => m.Id, orderByAsc);
            }
        }
    }
}
