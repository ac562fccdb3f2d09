using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Dynamic.Core;
using Core.Db;
using Core.Db.Helpers;
using Core.Helpers.Extensions;
using Core.Helpers.GeneralViewModels;

namespace Core.Helpers.Querying.EF
{
    /// <summary>
    /// Builds the query of a transaction search (check-ins, check-outs, disposals, moves,
    /// transfers): the organization, the selected offices, then each static field by the entity
    /// property of the same name.
    /// </summary>
    public class EfQueryBuilder<T> : IEfQueryBuilder<T> where T : class, ITransaction
    {
        private const string SavedSearchIdPrefix = "SavedSearchId_";

        /// <summary>
        /// Dynamic LINQ predicates by criterion; {0} is the property, lower-cased for text.
        /// </summary>
        private static readonly Dictionary<FormSearchTypes, string> Predicates = new()
        {
            { FormSearchTypes.Is, "{0} == @0" },
            { FormSearchTypes.IsNot, "{0} != @0" },
            { FormSearchTypes.StartsWith, "{0}.StartsWith(@0)" },
            { FormSearchTypes.Regex, "{0}.Contains(@0)" }
        };

        private readonly Func<TrackerContext> _dbFactory;
        private readonly Func<IQueryable<T>, string, bool, IQueryable<T>> _sort;

        /// <summary>
        /// sort is the entity's QueryableEx.Sort overload.
        /// </summary>
        public EfQueryBuilder(Func<TrackerContext> dbFactory, Func<IQueryable<T>, string, bool, IQueryable<T>> sort)
        {
            _dbFactory = dbFactory;
            _sort = sort;
        }

        public IQueryable<T> CreateQuery(SearchViewModel model, long orgId, long userId, bool applyPagination = true)
        {
            // The context is not disposed: callers enumerate the query after it returns.
            var query = _dbFactory().Query<T>(orgId);

            var officeField = model.StaticFields.FirstOrDefault(s => s.FieldName == StringConstants.OfficeSelectionName);
            var officeIds = model.OfficeIds;
            if (officeField != null && officeIds != null && officeIds.Count > 0)
            {
                // Any criteria other than Equal excludes the selected offices.
                query = officeField.SearchCriteria == (int)FormSearchTypes.Equal
                    ? query.Where(x => officeIds.Contains(x.OfficeId))
                    : query.Where(x => !officeIds.Contains(x.OfficeId));
            }

            foreach (var field in model.StaticFields)
            {
                // Selections are applied above or by the other builders; saved-search markers
                // carry no value.
                if (field.FieldName == StringConstants.OfficeSelectionName
                    || field.FieldName == "PeopleIds"
                    || field.FieldName == StringConstants.CustodyOrgSelectionName
                    || field.FieldName == StringConstants.FromOrgSelectionName
                    || field.FieldName == StringConstants.SearchRegardlessOfOffice
                    || field.FieldName.StartsWith(SavedSearchIdPrefix)
                    || field.Model == null)
                    continue;

                var property = typeof(T).GetProperty(field.FieldName);
                if (property == null) continue;

                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                var isString = type == typeof(string);
                object value = isString
                    ? field.Model.ToString().ToLower()
                    : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(field.Model.ToString());
                // Throws KeyNotFoundException for a criterion with no predicate, as the other
                // builders do.
                var predicate = string.Format(Predicates[(FormSearchTypes)field.SearchCriteria],
                    isString ? field.FieldName + ".ToLower()" : field.FieldName);
                query = query.Where(predicate, value);
            }

            if (applyPagination)
            {
                query = query.Sort(_sort, model.OrderBy, model.OrderByAsc)
                    .Skip((model.PageNumber - 1) * model.PageSize)
                    .Take(model.PageSize);
            }

            return query;
        }
    }
}
