/*
 * Holds shared string values for querying: field and selection names, model names, saved-search
 * field names, owner field names, user-facing messages, template placeholders and task type keys.
 * Of these, the shown code reads only OfficeSelectionName, which the nested filters use to pick
 * office ids out of a saved search's static fields. Members declared static string are fields read
 * at run time. Const members are compile-time constants copied into each caller when it is
 * compiled, so changing a const needs the assemblies that use it rebuilt.
 */
namespace Core.Helpers.Querying
{
    public static class StringConstants
    {
        public static string CustomErrorCode = "customErrorCode";

        public static string SearchLimitExceeded = "Limit exceeded";

        public static string CreatedBySystem = "System";

        public static string PasswordKey = "password";

        public static string HiddenValue = "[HIDDEN_VALUE]";

        /// <summary>
        /// The case nested filters pass this to GetIdsFromStaticFieldList to find the static field
        /// that holds the selected office ids.
        /// </summary>
        public static string OfficeSelectionName = "OfficeSelection";

        public static string CustodyOrgSelectionName = "CustodyOrgSelection";

        public static string FromOrgSelectionName = "FromOrgSelection";

        public static string SearchRegardlessOfOffice = "SearchRegardlessOfOffice";

        public static string ResultSubsetFieldName = "ResultSubset";

        public const string ContainerLocationName = "Containers";

        public const string DefaultLanguageTemplateCode = "en-us";

        public const string DefaultNoteCategory = "Miscellaneous";

        /// <summary>
        /// There are twelve model names, all lower-case. Being const, they can serve as switch case
        /// labels and attribute arguments.
        /// </summary>
        public const string CasesModel = "cases";

        public const string ItemsModel = "items";

        public const string PeopleModel = "people";

        public const string FormsModel = "forms";

        public const string DisposalsModel = "disposals";

        public const string CheckInsModel = "checkins";

        public const string CheckOutsModel = "checkouts";

        public const string MovesModel = "moves";

        public const string TransfersModel = "transfers";

        public const string MediaModel = "media";

        public const string NotesModel = "notes";

        public const string TasksModel = "tasks";

        /// <summary>
        /// Each value is "SavedSearchId_" followed by the matching model name above; for example,
        /// CasesModel "cases" gives "SavedSearchId_cases". People, forms, media, notes and tasks
        /// have no such entry, and renaming a model name does not update these literals.
        /// </summary>
        public const string SavedSearchIdCasesFieldName = "SavedSearchId_cases";
        
        public const string SavedSearchIdItemsFieldName = "SavedSearchId_items";

        public const string SavedSearchIdDisposalsFieldName = "SavedSearchId_disposals";

        public const string SavedSearchIdCheckInsFieldName = "SavedSearchId_checkins";

        public const string SavedSearchIdCheckOutsFieldName = "SavedSearchId_checkouts";

        public const string SavedSearchIdMovesFieldName = "SavedSearchId_moves";

        public const string SavedSearchIdTransfersFieldName = "SavedSearchId_transfers";

        public static string LocationsNotShown = "Locations not shown, narrow your search";

        public const string TaskNotesFieldName = "TaskNotes";

        public const string GroupSearchModel = "group";

        public const string UserSearchModel = "user";

        public const string Users = "Users";

        public const string UserGroups = "UserGroups";

        public const string UsersAndGroups = "UsersAndGroups";

        public const string OnlyMostCurrentTransaction = "OnlyMostCurrentTransaction";

        public const string CaseOfficers = "CaseOfficers";

        public const string PeopleIds = "PeopleIds";

        /// <summary>
        /// Owner fields differ by model: cases use CreatorId and items use SubmittedById, matching
        /// the creator and submitter named in the edit messages below.
        /// </summary>
        public const string CaseOwnerFieldName = "CreatorId";

        public const string ItemOwnerFieldName = "SubmittedById";

        /// <summary>
        /// Creator can only edit cases from current office
        /// </summary>
        public static string CanOnlyEditCasesFromCurrentOffice = "Can only edit cases from current office";
        /// <summary>
        /// Submitter can only edit items from current office
        /// </summary>
        public static string CanOnlyEditItemsFromCurrentOffice = "Can only edit items from current office";

        public static string UserDoesNotHavePermissionsForSelectedOffices = "User does not have permissions for selected offices";

        public const string CompanyContactPhoneNumber = "800-555-0100";

        public const string CompanyContactEmail = "support@vendor.example";


        //Placeholder text used in email templates that we will need to replace

        public const string OldReviewDateKey = "~oldTask.reviewDate~";

        /// <summary>
        /// Old and new values come in pairs for the review date and the due date, and each key is
        /// wrapped in tildes.
        /// </summary>
        public const string NewReviewDateKey = "~newTask.reviewDate~";

        public const string OldDueDateKey = "~oldTask.dueDate~";

        public const string NewDueDateKey = "~newTask.dueDate~";

        public const string DefaultDateFormat = "longDate";

        public const string DefaultDateTimeFormat = "medium";

        /// <summary>
        /// These task type keys share the dotted upper-case form of the
        /// SEARCH.ERROR_NO_OFFICE_SELECTED key that SearchModelValidation passes to
        /// GetTranslationOrKey.
        /// </summary>
        public const string Legacy = "TASK_TYPE.LEGACY";

        public const string ErrorCorrection = "TASK_TYPE.ERROR_CORRECTION";

        public const string TransferRequest = "TASK_TYPE.TRANSFER_REQUEST";

        public const string DispoAuth = "TASK_TYPE.AUTO_DISPOSITION_AUTH";

        public const string PastDueDate = "TASK_TYPE.PAST_DUE_DATE";

        public const string Expunged = "Expunged";

        public const string DispoAuthActionTimedDispositionApproval = "Timed Disposition Approval";
    }
}
