/*
 * Builds MongoDB filters, field paths and index hints for case documents stored at the collection
 * root. Field names need no prefix, and searchable text fields are redirected to their lower-case
 * copies. The filter starts empty, with no guard on history user, and only the shared
 * office/organisation helper and the organisation check below narrow it.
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
    public class CaseMongoQueryBuilder : MongoQueryBuilderBase<CaseViewModel> {
        private readonly IPropUtils _propUtils;

        public CaseMongoQueryBuilder(INestedFilterBuilder nestedFilterBuilder,
            IMongoQueryTypesBuilder mongoQueryTypesBuilder, IPermissionsHelper permissionsHelper, IPropUtils propUtils)
            : base(nestedFilterBuilder, mongoQueryTypesBuilder, permissionsHelper) {
            _propUtils = propUtils;
        }

        protected override FilterDefinition<BsonDocument> InitialFilterDefinition(ICollection<long> peopleIds, long selectedOrgId,
            string clientDate, string clientTz, long timezoneOffset) {
            var builder = Builders<BsonDocument>.Filter;
            var mainFilter = new FilterDefinitionBuilder<BsonDocument>().Empty;

            // Passing false and no path prefix tells the shared helper to work on root-level
            // fields. It may extend mainFilter through the ref argument.
            var selectedOrg = OfficesOrgsFilterDefinition(ref mainFilter, false, selectedOrgId);
            // Both operands are plain values already computed. With selectedOrgId 0 and a true
            // result from the helper, the clause still requires OrganizationId == 0.
            if (selectedOrgId > 0 | selectedOrg) {
                mainFilter &= builder.Eq(_propUtils.GetPropertyName<CaseViewModel>(x => x.OrganizationId), selectedOrgId);
            }

            return mainFilter;
        }

        /// <summary>
        /// A null field name yields the empty string. Case number, offense description and offense
        /// location map to their lower-case copies, and every other name passes through unchanged.
        /// </summary>
        protected override string StaticFieldName(StaticField searchField) {
            var fieldName = searchField.FieldName;

            if (fieldName == null) return string.Empty;
            if (fieldName == _propUtils.GetPropertyName<CaseViewModel>(x => x.CaseNumber)) {
                return "CaseNumberLC";
            }

            if (fieldName == _propUtils.GetPropertyName<CaseViewModel>(x => x.OffenseDescription)) {
                return "OffenseDescriptionLC";
            }

            if (fieldName == _propUtils.GetPropertyName<CaseViewModel>(x => x.OffenseLocation)) {
                return "OffenseLocationLC";
            }

            return fieldName;
        }

        /// <summary>
        /// Case documents carry their own _id at the root.
        /// </summary>
        protected override string IdFieldName() {
            return "_id";
        }

        /// <summary>
        /// The same priority applies as in the history builder: only StartsWith or Regex criteria
        /// count, and the first match in this order picks the index. The names here lack the Case.
        /// prefix because fields sit at the root.
        /// </summary>
        protected override string GetHint(IEnumerable<StaticField> staticFields) {
            var caseOffenseQueryFields = staticFields.Where(c =>
                c.SearchCriteria == SearchCriteria.StartsWith || c.SearchCriteria == SearchCriteria.Regex).ToList();

            if (caseOffenseQueryFields.Any(c => c.FieldName == MongoConstants.CaseNumberLC)) {
                return "OfficeId_1_CaseNumberLC_1";
            } else if (caseOffenseQueryFields.Any(c => c.FieldName == MongoConstants.CaseOffenseDescriptionLC)) {
                return "OfficeId_1_OffenseDescriptionLC_1";
            } else if (caseOffenseQueryFields.Any(c => c.FieldName == MongoConstants.CaseOffenseLocationLC)) {
                return "OfficeId_1_OffenseLocationLC_1";
            } else if (caseOffenseQueryFields.Any(c => c.FieldName == nameof(CaseViewModel.ReviewDateNotes))) {
                return "OfficeId_1_ReviewDateNotes_1";
            }

            return string.Empty;
        }

        protected override string OfficeFilterField => _propUtils.GetPropertyName<CaseViewModel>(x => x.OfficeId);
    }
}
