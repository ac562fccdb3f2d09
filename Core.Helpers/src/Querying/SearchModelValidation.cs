/*
 * Checks search requests before they run and returns the first problem found as a message, or an
 * empty string when the request passes. The two async overloads, for SearchViewModel and
 * SearchViewModelV2, first require static fields and office ids. They then reuse the synchronous
 * paging check, then require some selection when asked to, and only at the end call the
 * permissions helper, so the remote check is skipped for requests already rejected. Task list
 * requests have their own, narrower paging check.
 */
using System.Threading.Tasks;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Permissions;
using Core.Helpers.Translations;

namespace Core.Helpers.Querying
{
    public class SearchModelValidation : ISearchModelValidation
    {
        private readonly ITranslationsHelperBase translationsHelperBase;
        private readonly IPermissionsHelper permissionsHelper;

        public SearchModelValidation(ITranslationsHelperBase translationsHelperBase, IPermissionsHelper permissionsHelper)
        {
            this.translationsHelperBase = translationsHelperBase;
            this.permissionsHelper = permissionsHelper;
        }

        public async Task<string> Validate(SearchViewModel model, long userId, long orgId, long? languageTemplateId, bool isSelectedOfficesRequired = true, bool isItemsSearch = false)
        {
            // A null model, null StaticFields or null OfficeIds all give the same message. This
            // guard also keeps the OfficeIds.Count reads below from hitting null.
            if (model?.StaticFields == null || model.OfficeIds == null)
            {
                return "Model is invalid.";
            }

            var initResult = Validate(model, isItemsSearch);
            if (!string.IsNullOrWhiteSpace(initResult))
            {
                return initResult;
            }

            // The custody-org and from-org lists are read only when the flag is set and OfficeIds
            // is empty. A non-empty list among any of the three satisfies the requirement.
            if (isSelectedOfficesRequired &&
                model.OfficeIds.Count == 0 && 
                model.CustodyOrgIds.Count == 0 &&
                model.FromOrgIds.Count == 0)
            {
                return translationsHelperBase.GetTranslationOrKey("SEARCH.ERROR_NO_OFFICE_SELECTED", languageTemplateId);
            }

            // Only office ids are checked against the user's permissions. Custody-org and from-org
            // ids are not passed to this check.
            if (model.OfficeIds.Count > 0)
            {
                if (!await permissionsHelper.HasOfficePermissions(userId, orgId, model.OfficeIds))
                {
                    return $"User does not have access to selected offices";
                }
            }

            return string.Empty;
        }

        public async Task<string> Validate(SearchViewModelV2 model, long userId, long orgId, long? languageTemplateId, bool isSelectedOfficesRequired = true, bool isItemsSearch = false)
        {
            if (model?.StaticFields == null || model.OfficeIds == null)
            {
                return "Model is invalid.";
            }

            var initResult = Validate(model, isItemsSearch);
            if (!string.IsNullOrWhiteSpace(initResult))
            {
                return initResult;
            }

            // Unlike the SearchViewModel overload, only office ids count toward the required
            // selection here.
            if (isSelectedOfficesRequired &&
                model.OfficeIds.Count == 0)
            {
                return translationsHelperBase.GetTranslationOrKey("SEARCH.ERROR_NO_OFFICE_SELECTED", languageTemplateId);
            }

            if (model.OfficeIds.Count > 0)
            {
                if (!await permissionsHelper.HasOfficePermissions(userId, orgId, model.OfficeIds))
                {
                    return $"User does not have access to selected offices";
                }
            }

            return string.Empty;
        }

        public string Validate(SearchViewModelBase model, bool isItemsSearch = false)
        {
            if (model == null)
            {
                return "Model is invalid.";
            }

            // A positive MaxPageSize caps the page size first. For example, MaxPageSize 50 with
            // PageSize 60 returns the message ending in 50, while zero or less skips this check.
            // The fixed caps below still apply, so MaxPageSize 500 with PageSize 200 on a
            // non-items search fails at 100.
            if (model is CustomPageSizeSearchViewModel casted && casted.MaxPageSize > 0 && casted.PageSize > casted.MaxPageSize)
            {
                return $"Page size greater than max which is {casted.MaxPageSize}";
            }

            // The fixed caps are 100 per page for ordinary searches and 1000 for items searches,
            // so valid sizes are 1 to 100 or 1 to 1000.
            if (!isItemsSearch && model.PageSize > 100)
            {
                return $"Page size greater than max which is {100}";
            }

            if (isItemsSearch && model.PageSize > 1000)
            {
                return $"Page size greater than max which is {1000}";
            }

            // This is reached only after the caps, so a zero or negative size gets the range
            // message rather than a cap message.
            if (model.PageNumber <= 0 || model.PageSize <= 0)
            {
                return "Paging parameters are out of range.";
            }

            return string.Empty;
        }

        public string Validate(TasksListRequest tasksListRequest)
        {
            if (tasksListRequest == null)
            {
                return "Model is invalid";
            }

            // Only the page number is checked here; page size is not validated for task lists.
            if (tasksListRequest.PageNumber <= 0)
            {
                return "Paging parameters out of range";
            }

            return string.Empty;
        }
    }
}
