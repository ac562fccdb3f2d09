/*
 * Builds MongoDB filters, field paths and index hints for case-history documents, where case
 * fields sit under an embedded Case sub-document and TimeStamp and HistoryUserId sit at the top
 * level. Most overrides turn a case field name into its nested path by adding the Case property
 * name and a dot. The constructor also registers CaseViewModel through SetHistoryPropertyTypes,
 * which the plain case builder does not do.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Db.Mongo;
using Core.Helpers.General;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Permissions;
using Core.Helpers.Querying.Mongo.MongoQueryTypes;
using Core.Helpers.Querying.NestedFilters;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Querying.Mongo {
    public class CaseHistoryMongoQueryBuilder : MongoQueryBuilderBase<CaseHistoryMongo> {
        private readonly IPropUtils _propUtils;

        public CaseHistoryMongoQueryBuilder(INestedFilterBuilder nestedFilterBuilder,
            IMongoQueryTypesBuilder mongoQueryTypesBuilder, IPermissionsHelper permissionsHelper, IPropUtils propUtils)
            : base(nestedFilterBuilder, mongoQueryTypesBuilder, permissionsHelper) {
            _propUtils = propUtils;

            SetHistoryPropertyTypes<CaseViewModel>();
        }

        /// <summary>
        /// Only StartsWith and Regex criteria count, and the checks run in a fixed order, so the
        /// first match picks the index. A StartsWith on the case number plus a Regex on offense
        /// location gets the case-number index. With neither kind of criterion the empty string is
        /// returned.
        /// </summary>
        protected override string GetHint(IEnumerable<StaticField> staticFields) {
            var caseOffenseQueryFields = staticFields.Where(c =>
                c.SearchCriteria == SearchCriteria.StartsWith || c.SearchCriteria == SearchCriteria.Regex).ToList();

            if (caseOffenseQueryFields.Any(c => c.FieldName == MongoConstants.CaseNumberLC)) {
                return "Case.OfficeId_1_CaseNumberLC_1";
            } else if (caseOffenseQueryFields.Any(c => c.FieldName == MongoConstants.CaseOffenseDescriptionLC)) {
                return "Case.OfficeId_1_OffenseDescriptionLC_1";
            } else if (caseOffenseQueryFields.Any(c => c.FieldName == MongoConstants.CaseOffenseLocationLC)) {
                return "Case.OfficeId_1_OffenseLocationLC_1";
            } else if (caseOffenseQueryFields.Any(c => c.FieldName == nameof(CaseViewModel.ReviewDateNotes))) {
                return "Case.OfficeId_1_ReviewDateNotes_1";
            }

            return string.Empty;
        }

        /// <summary>
        /// Ids are matched on the embedded case's _id, not on the history record's own _id.
        /// </summary>
        protected override string IdFieldName() {
            var casePrefix = _propUtils.GetPropertyName<CaseHistoryMongo>(x => x.Case) + ".";
            return casePrefix + "_id";
        }

        protected override string StaticFieldName(StaticField searchField) {
            // Timestamp and history-user fields belong to the history record itself, so they keep
            // their names without the Case prefix.
            if (searchField.FieldName == _propUtils.GetPropertyName<CaseHistoryViewModel>(x => x.TimeStamp) ||
                searchField.FieldName == _propUtils.GetPropertyName<CaseHistoryViewModel>(x => x.HistoryUserId)) {
                return searchField.FieldName;
            }

            var fieldName = searchField.FieldName;

            if (fieldName == null) return string.Empty;

            // Case number, offense description and offense location map to their lower-case copies
            // under Case. Any other name X becomes Case.X.
            var casePrefix = _propUtils.GetPropertyName<CaseHistoryMongo>(x => x.Case) + ".";
            if (fieldName == _propUtils.GetPropertyName<CaseViewModel>(x => x.CaseNumber)) {
                return casePrefix + "CaseNumberLC";
            }

            if (fieldName == _propUtils.GetPropertyName<CaseViewModel>(x => x.OffenseDescription)) {
                return casePrefix + "OffenseDescriptionLC";
            }

            if (fieldName == _propUtils.GetPropertyName<CaseViewModel>(x => x.OffenseLocation)) {
                return casePrefix + "OffenseLocationLC";
            }

            return casePrefix + fieldName;
        }

        protected override FilterDefinition<BsonDocument> InitialFilterDefinition(ICollection<long> peopleIds, long selectedOrgId,
            string clientDate, string clientTz, long timezoneOffset) {
            var builder = Builders<BsonDocument>.Filter;
            // HistoryUserId > 0 is always part of the filter, so entries with a zero or negative
            // user id never match.
            var mainFilter = builder.Gt(_propUtils.GetPropertyName<CaseHistoryMongo>(x => x.HistoryUserId), 0);

            var casePrefix = _propUtils.GetPropertyName<CaseHistoryMongo>(x => x.Case);
            // Passing true and the Case property name makes the shared helper work on nested
            // paths. It may extend mainFilter through the ref argument, and its result gates the
            // organisation clause below.
            var hasOrg = OfficesOrgsFilterDefinition(ref mainFilter, true, selectedOrgId, _propUtils.GetPropertyName<CaseHistoryMongo>(x => x.Case));

            // With selectedOrgId 0 and a false result, this still adds the condition
            // Case.OrganizationId == 0.
            if (selectedOrgId > 0 || !hasOrg) {
                mainFilter &= builder.Eq(casePrefix + "." + _propUtils.GetPropertyName<CaseViewModel>(x => x.OrganizationId), selectedOrgId);
            }

            return mainFilter;
        }

        protected override string OfficeFilterField => _propUtils.GetPropertyName<CaseHistoryMongo>(x => x.Case.OfficeId);
    }
}
