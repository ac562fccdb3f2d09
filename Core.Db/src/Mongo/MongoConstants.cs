/*
 * Collects the string names the data layer uses for MongoDB settings, collections and document
 * fields, so that queries and updates share one spelling. Plain names address top-level fields.
 * Dotted names such as Item.LocationId reach into embedded documents or arrays, and history
 * collections keep the entity under an Item or Case subdocument. Several constants share a value,
 * and a few hold numbers or defaults rather than names. All members except MongoUriString are
 * const, so their values are compiled into every assembly that uses them, and changing one means
 * rebuilding those callers.
 */
namespace Core.Db.Mongo
{
    public static class MongoConstants
    {
        /// <summary>
        /// These values match the IMongoConfig property names MongoDatabase, MongoLogDatabase and
        /// MongoUri; MongoFactory reads those properties directly, not through these strings.
        /// </summary>
        public const string MongoDatabaseString = "MongoDatabase";
        public const string MongoLogDatabaseString = "MongoLogDatabase";
        /// <summary>
        /// Unlike its neighbours, this is static and not readonly. Any code can reassign it at run
        /// time, and every later reader then sees the new value. It also cannot appear where C#
        /// needs a compile-time constant, such as attribute arguments or case labels.
        /// </summary>
        public static string MongoUriString = "MongoUri";

        /// <summary>
        /// Collection names are case-sensitive in MongoDB, so items here and the Items field name
        /// further down never refer to the same thing.
        /// </summary>
        public const string ItemsCollection = "items";
        public const string ItemHistoryCollection = "itemHistory";
        public const string ItemFormsHistoryCollection = "itemFormDataHistory";
        /// <summary>
        /// FormDataField, FormDataArray and FormDataArrayES are three distinct field names.
        /// FormDataFormId is the dotted path to FormId inside the FormData elements, so a filter on
        /// it matches a document when any element's FormId matches.
        /// </summary>
        public const string FormDataField = "Data";
        public const string FormDataArray = "FormData";
        public const string FormDataAmount = "FormDataAmount";
        public const string FormDataFormId = "FormData.FormId";
        public const string FormIdField = "FormId";
        public const string FormDataArrayES = "FormDataES";
        /// <summary>
        /// This is a long, not a field name, so it can serve only as a value in filters or
        /// comparisons, never as a path.
        /// </summary>
        public const long FormIdNotAFormField = 0;
        /// <summary>
        /// Several form names repeat names used at the top level elsewhere; for example, Active is
        /// also ItemActiveField, CaseActive and PersonActive. Which document a name hits depends on
        /// the collection being queried.
        /// </summary>
        public const string FormActiveField = "Active";
        public const string FormEntityId = "EntityId";
        public const string FormOfficeId = "OfficeId";
        public const string FormVisibilityId = "VisibilityId";
        public const string FormNameField = "FormName";
        public const string FormOrganizationIdField = "OrganizationId";
        public const string CasesCollection = "cases";
        public const string CaseHistoryCollection = "caseHistory";
        public const string CaseFormsHistoryCollection = "caseFormDataHistory";
        public const string CaseIsRestricted = "IsRestricted";
        public const string PeopleCollection = "people";
        public const string PeopleHistoryCollection = "peopleHistory";
        public const string SequenceCollection = "sequence";
        public const string LegacyCoCsCollection = "legacyCoCs";

        /// <summary>
        /// These names carry no database of their own. The same string opens different collections
        /// through GetCollection and GetLogCollection, because MongoFactory backs those two methods
        /// with different databases.
        /// </summary>
        public const string PerformanceTimersCollection = "performanceTimers";
        public const string ApiLogEntriesCollection = "apiLogEntries";
        public const string ErrorLogsCollection = "errorLogs";
        public const string UiErrorsCollection = "uiErrors";
        public const string ErrorsCollection = "errors";
        public const string WebRequestsCollection = "webRequests";

        /// <summary>
        /// These field names are shared by several entity types. TagsTagModelId reaches tagModelId
        /// inside the Tags elements, and its lower-case t must match stored documents exactly
        /// because field names are case-sensitive.
        /// </summary>
        public const string Tags = "Tags";
        public const string TagsTagModelId = "Tags.tagModelId";
        public const string TagsAmount = "TagsAmount";
        /// <summary>
        /// This has the same value as ItemLocation and LegacyCoCLocation, so all three address a
        /// field called Location.
        /// </summary>
        public const string Location = "Location";
        public const string RootMediaFolderId = "RootMediaFolderId";

        /// <summary>
        /// Value and ValueLC are the element fields that ItemBarcodesValue and ItemBarcodesValueLC
        /// reach through the Barcodes array. The LC suffix recurs throughout as a second field
        /// stored beside its base name, for example MakeLC beside Make.
        /// </summary>
        public const string Value = "Value";
        public const string ValueLC = "ValueLC";

        #region Items fields and subdocs
        /// <summary>
        /// _id is MongoDB's primary key field, present on every document. ItemId, CaseId, PersonId,
        /// LegacyCoCId, EntityId, HistoryId, IdField and the history Id constants all resolve to
        /// _id, so a filter on any of them targets the document key.
        /// </summary>
        public const string ItemId = "_id";

        public const string ItemCreatingOrgId = "CreatingOrgId";

        public const string ItemCurrentOfficeId = "CurrentOfficeId";
        /// <summary>
        /// The constant name ends in Office, but the stored field is CurrentOfficeName; queries use
        /// the value, so readers of raw documents must expect CurrentOfficeName.
        /// </summary>
        public const string ItemCurrentOffice = "CurrentOfficeName";
        public const string ItemLocationId = "LocationId";
        public const string ItemLocation = "Location";
        public const string ItemLastHomeOfficeId = "LastHomeOfficeId";
        public const string ItemFullLocation = "FullLocation";
        public const string ItemLocationFullPath = "LocationFullPath";
        public const string ItemLastLocationId = "LastLocationId";
        public const string ItemLastLocation = "LastLocation";
        public const string ItemIncomingOrgId = "IncomingOrgId";
        public const string ItemLoaningOrgId = "LoaningOrgId";
        public const string ItemDescriptionField = "Description";
        public const string ItemDescriptionLC = "DescriptionLC";
        public const string ItemMakeField = "Make";
        public const string ItemMakeLC = "MakeLC";
        public const string ItemModelField = "Model";
        public const string ItemModelLC = "ModelLC";
        public const string ItemRecoveredByField = "RecoveredBy";
        public const string ItemRecoveredById = "RecoveredById";
        public const string ItemRecoveredByFieldLC = "RecoveredByLC";
        public const string ItemRecoveryLocationField = "RecoveryLocation";
        public const string ItemRecoveryLocationLC = "RecoveryLocationLC";
        public const string ItemRecoveryDate = "RecoveryDate";
        public const string ItemSubmittedByField = "SubmittedBy";
        public const string ItemSubmittedById = "SubmittedById";
        public const string ItemCategoryField = "Category";
        public const string ItemCategoryId = "CategoryId";
        public const string ItemPeople = "People";
        public const string ItemPeopleIds = "PeopleIds";
        public const string ItemPeopleNamesField = "PeopleNames";
        public const string ItemSerialNumberField = "SerialNumber";
        public const string ItemSerialNumberLC = "SerialNumberLC";
        public const string ItemSharedOrgIds = "SharedOrgIds";
        /// <summary>
        /// Items and CaseItems both hold Items, and ItemCases and Cases both hold Cases, so the
        /// same field name can appear on more than one document type.
        /// </summary>
        public const string Items = "Items";
        public const string ItemCases = "Cases";
        public const string ItemNotes = "Notes";
        /// <summary>
        /// Each name ending in Amount, such as NotesAmount, TasksAmount or BarcodesAmount, shares
        /// its stem with a neighbouring field but is a separate field; renaming one leaves the
        /// other unchanged.
        /// </summary>
        public const string ItemNotesAmount = "NotesAmount";
        public const string ItemSequentialCaseId = "SequentialCaseId";
        public const string ItemActiveField = "Active";
        public const string ItemTasks = "Tasks";
        public const string ItemTasksAmount = "TasksAmount";
        public const string ItemDateCreated = "DateCreated";
        public const string ItemStatusId = "StatusId";
        public const string ItemStatus = "Status";
        public const string ItemSequentialOrgId = "SequentialOrgId";
        public const string ItemBarcode = "Barcode";
        public const string ItemBarcodes = "Barcodes";
        /// <summary>
        /// These are dotted paths into the Barcodes array. A filter on Barcodes.Value matches when
        /// any element has that Value, and an update through such a path needs a positional
        /// operator to change only one element.
        /// </summary>
        public const string ItemBarcodesValue = "Barcodes.Value";
        public const string ItemBarcodesValueLC = "Barcodes.ValueLC";
        public const string ItemBarcodesAmount = "BarcodesAmount";
        public const string ItemBarcodesAdditional = "AdditionalBarcodes";
        public const string ItemCustodianField = "Custodian";
        public const string ItemCustodianFieldLC = "CustodianLC";
        public const string ItemCustodianId = "CustodianId";
        public const string ItemCustodyOrgId = "CustodyOrgId";
        public const string ItemCustodyReasonId = "CustodyReasonId";
        public const string ItemCustodyReason = "CustodyReason";
        public const string ItemParentItemId = "ParentItemId";
        public const string ItemParentItemDescription = "ParentItemDescription";
        public const string ItemParentSequentialOrgId = "ParentSequentialOrgId";
        public const string ItemParentCreatingOrgId = "ParentCreatingOrgId";
        public const string ItemChildItems = "ChildItems";
        public const string ItemChildItemsAmount = "ChildItemsAmount";
        public const string ItemPrimaryCaseId = "PrimaryCaseId";

        public const string ItemPrimaryCaseNumber = "PrimaryCaseNumber";
        public const string ItemPrimaryCaseNumberLC = "PrimaryCaseNumberLC";
        public const string ItemPrimaryCaseOfficer = "PrimaryCaseOfficer";
        public const string ItemPrimaryCaseOfficerId = "PrimaryCaseOfficerId";
        public const string ItemPrimaryCaseOfficers = "PrimaryCaseOfficers";
        public const string ItemPrimaryCaseOfficerIds = "PrimaryCaseOfficerIds";
        public const string ItemPrimaryCaseOfficerGroups = "PrimaryCaseOfficerGroups";
        public const string ItemPrimaryCaseOfficerGroupIds = "PrimaryCaseOfficerGroupIds";
        public const string ItemPrimaryCaseOffenseType = "PrimaryCaseOffenseType";
        public const string ItemPrimaryCaseOffenseTypeId = "PrimaryCaseOffenseTypeId";
        public const string ItemSqlId = "SqlId";
        public const string ItemRecoveryLocationLatitude = "RecoveryLocationLatitude";
        public const string ItemRecoveryLocationLongitude = "RecoveryLocationLongitude";
        public const string ItemBelongsTo = "ItemBelongsTo";
        public const string ItemBelongsToList = "BelongsToList";
        public const string ItemBelongsToPeopleGuids = "ItemBelongsToPeopleGuids";
        /// <summary>
        /// This has the same value as ItemHistoryItem and PersonHistoryItem: it is the subdocument
        /// name on which the history paths below are built.
        /// </summary>
        public const string Item = "Item";
        public const string ItemCheckoutReasonId = "CheckoutReasonId";

        public const string ItemCheckoutTakenById = "CheckoutTakenById";
        public const string ItemCheckoutExpectedReturnDate = "CheckoutExpectedReturnDate";
        public const string ItemCheckoutNotes = "CheckoutNotes";
        public const string ItemCheckoutSignature = "CheckoutSignature";
        public const string ItemIsNewItemCheckout = "IsNewItemCheckout";
        public const string ItemCheckedOutById = "CheckedOutById";
        public const string ItemDispositionAuthorizationStatusId = "DispositionAuthorizationStatusId";
        public const string ItemDispositionAuthorizationStatus = "DispositionAuthorizationStatus";
        public const string ItemDispositionAuthorizationActionId = "DispositionAuthorizationActionId";
        public const string ItemDispositionAuthorizationAction = "DispositionAuthorizationAction";
        public const string ItemDispositionAuthorizationSecondaryActionId = "DispositionAuthorizationSecondaryActionId";
        public const string ItemDispositionAuthorizationSecondaryAction = "DispositionAuthorizationSecondaryAction";
        public const string ItemIsDispositionAuthorizationApproved = "IsDispositionAuthorizationApproved";
        public const string ItemDisposeAfterDate = "DisposeAfterDate";
        #endregion

        #region Items History fields
        public const string ItemHistoryId = "_id";
        /// <summary>
        /// Item history paths are the items field names with Item. prefixed, because the history
        /// entry holds the item as an embedded Item subdocument. HistoryUserId, HistoryType,
        /// SeqOrgItemHistoryId and TimeStamp sit at the entry's top level instead. Renaming an
        /// items field therefore also means changing its Item. path here.
        /// </summary>
        public const string ItemHistoryCurrentOfficeId = "Item.CurrentOfficeId";
        public const string ItemHistoryHistoryUserId = "HistoryUserId";
        public const string ItemHistoryHistoryUserName = "HistoryUserName";
        public const string ItemHistoryHistoryType = "HistoryType";
        public const string ItemHistorySeqOrgItemHistoryId = "SeqOrgItemHistoryId";
        public const string ItemHistoryTimeStamp = "TimeStamp";
        public const string ItemHistoryItem = "Item";
        public const string ItemHistoryLocationId = "Item.LocationId";
        public const string ItemHistoryDateCreated = "Item.DateCreated";
        public const string ItemHistoryStatusId = "Item.StatusId";
        public const string ItemHistorySubmittedById = "Item.SubmittedById";
        public const string ItemHistoryRecoveryDate = "Item.RecoveryDate";
        public const string ItemHistoryRecoveredById = "Item.RecoveredById";
        public const string ItemHistoryCategoryId = "Item.CategoryId";
        public const string ItemHistoryActive = "Item.Active";
        public const string ItemHistorySequentialOrgId = "Item.SequentialOrgId";
        public const string ItemHistorySequentialCaseId = "Item.SequentialCaseId";
        /// <summary>
        /// This path goes three levels deep, through Item, then the Tags array, then tagModelId in
        /// each element; a match on any element selects the history entry.
        /// </summary>
        public const string ItemHistoryTagsTagModelId = "Item.Tags.tagModelId";
        public const string ItemHistoryMakeLC = "Item.MakeLC";
        public const string ItemHistoryItemId = "Item._id";
        public const string ItemHistoryModelLC = "Item.ModelLC";
        public const string ItemHistorySerialNumberLC = "Item.SerialNumberLC";
        public const string ItemHistoryRecoveryLocationLC = "Item.RecoveryLocationLC";
        public const string ItemHistoryDescriptionLC = "Item.DescriptionLC";
        public const string ItemHistoryCreatingOrgId = "Item.CreatingOrgId";
        public const string ItemHistoryParentItemId = "Item.ParentItemId";
        public const string ItemHistoryParentItemDescription = "Item.ParentItemDescription";
        public const string ItemHistoryParentSequentialOrgId = "Item.ParentSequentialOrgId";
        public const string ItemHistoryChildItems = "Item.ChildItems";
        /// <summary>
        /// This holds the same value as ItemHistoryCreatingOrgId, so either constant addresses the
        /// same field.
        /// </summary>
        public const string ItemHistoryItemCreatingOrgId = "Item.CreatingOrgId";
        public const string ItemHistoryItemCustodyOrgId = "Item.CustodyOrgId";
        public const string ItemHistoryBarcodes = "Item.Barcodes";
        public const string ItemHistoryBarcodesValue = "Item.Barcodes.Value";
        public const string ItemHistoryBarcodesValueLC = "Item.Barcodes.ValueLC";
        public const string ItemHistoryBarcodesAmount = "Item.BarcodesAmount";
        public const string ItemHistoryPeopleIds = "Item.PeopleIds";
        public const string ItemHistoryPeopleNamesField = "Item.PeopleNames";
        /// <summary>
        /// The disposition constants are split over two lines only for layout; each value is still
        /// a single dotted path under Item.
        /// </summary>
        public const string ItemHistoryDispositionAuthorizationStatusId =
            "Item.DispositionAuthorizationStatusId";
        public const string ItemHistoryDispositionAuthorizationStatus =
            "Item.DispositionAuthorizationStatus";
        public const string ItemHistoryDispositionAuthorizationActionId =
            "Item.DispositionAuthorizationActionId";
        public const string ItemHistoryDispositionAuthorizationAction =
            "Item.DispositionAuthorizationAction";
        public const string ItemHistoryDispositionAuthorizationSecondaryActionId =
            "Item.DispositionAuthorizationSecondaryActionId";
        public const string ItemHistoryDispositionAuthorizationSecondaryAction =
            "Item.DispositionAuthorizationSecondaryAction";
        public const string ItemHistoryIsDispositionAuthorizationApproved =
            "Item.IsDispositionAuthorizationApproved";
        #endregion

        #region Cases fields and sub docs
        public const string CaseId = "_id";

        public const string CaseNumber = "CaseNumber";
        public const string CaseNumberLC = "CaseNumberLC";
        public const string CaseOffenseLocation = "OffenseLocation";
        public const string CaseOffenseLocationLC = "OffenseLocationLC";
        public const string CaseOffenseDescription = "OffenseDescription";
        public const string CaseOffenseDescriptionLC = "OffenseDescriptionLC";
        public const string CaseOrganizationId = "OrganizationId";
        public const string CaseOfficeId = "OfficeId";
        /// <summary>
        /// These equal ItemPrimaryCaseId and ItemPrimaryCaseNumber, so items and cases use
        /// identical field names for the primary case.
        /// </summary>
        public const string CasePrimaryCaseIdField = "PrimaryCaseId";
        public const string CasePrimaryCaseNumber = "PrimaryCaseNumber";
        public const string CaseCaseOfficerId = "CaseOfficerId";
        public const string CaseCaseOfficer = "CaseOfficer";
        /// <summary>
        /// The singular CaseOfficerId and the plural CaseOfficerIds are different fields, and a
        /// filter on one does not see values stored in the other.
        /// </summary>
        public const string CaseCaseOfficerIds = "CaseOfficerIds";
        public const string CaseCaseOfficers = "CaseOfficers";
        public const string CaseCaseOfficerGroupIds = "CaseOfficerGroupIds";
        public const string CaseCaseOfficerGroups = "CaseOfficerGroups";
        public const string CasesNotes = "Notes";
        public const string CasesNotesAmount = "NotesAmount";
        public const string CaseItemsNotesAmount = "ItemsNotesAmount";
        public const string CasesCreator = "Creator";
        public const string CasesCreatorId = "CreatorId";
        public const string CaseCreatedDate = "CreatedDate";
        public const string CaseOffenseType = "OffenseType";
        public const string CaseOffenseTypeId = "OffenseTypeId";
        public const string CaseOffenseDate = "OffenseDate";
        public const string CaseActive = "Active";
        public const string CaseClosedDate = "ClosedDate";
        public const string CaseReviewDate = "ReviewDate";
        public const string CaseReviewDateNotes = "ReviewDateNotes";
        /// <summary>
        /// This pairs by name with DefaultNextItemId near the end, which holds the text 1 rather
        /// than a number.
        /// </summary>
        public const string CaseNextItemId = "NextItemId";
        public const string CaseItems = "Items";
        public const string CaseFollowUpDate = "FollowUpDate";
        public const string Cases = "Cases";
        public const string Case = "Case";
        public const string CaseItemIds = "CaseItemIds";
        public const string CaseSequentialIdsInUse = "CaseSequentialIdsInUse";
        public const string CaseLinkedCases = "LinkedCases";
        /// <summary>
        /// This is a collection name kept among the case fields. It differs from the Items field
        /// that CaseItems names.
        /// </summary>
        public const string CaseItemCollection = "caseItems";
        #endregion

        #region Case History fields
        public const string CaseHistoryId = "_id";
        public const string CaseHistoryCase = "Case";
        /// <summary>
        /// Case history mirrors item history with a Case prefix. CaseHistoryCaseId reaches the
        /// embedded case's _id, not the history entry's own key in CaseHistoryId.
        /// </summary>
        public const string CaseHistoryCaseId = "Case._id";
        public const string CaseHistoryCaseOrganizationIdField = "Case.OrganizationId";
        public const string CaseHistoryOfficeId = "Case.OfficeId";
        public const string CaseHistoryUserId = "HistoryUserId";
        public const string CaseHistoryUserName = "HistoryUserName";
        public const string CaseHistoryTimeStamp = "TimeStamp";
        public const string CaseHistoryCreatorId = "Case.CreatorId";
        public const string CaseHistoryCreatedDate = "Case.CreatedDate";
        public const string CaseHistoryCaseOfficerId = "Case.CaseOfficerId";
        public const string CaseHistoryOffenseTypeId = "Case.OffenseTypeId";
        public const string CaseHistoryOffenseDate = "Case.OffenseDate";
        public const string CaseHistoryActive = "Case.Active";
        public const string CaseHistoryTagsTagModelId = "Case.Tags.tagModelId";
        public const string CaseHistoryCaseNumberLC = "Case.CaseNumberLC";
        public const string CaseHistoryOffenseLocationLC = "Case.OffenseLocationLC";
        public const string CaseHistoryOffenseDescriptionLC = "Case.OffenseDescriptionLC";
        public const string CaseHistoryReviewDateNotes = "Case.ReviewDateNotes";
        public const string CaseHistoryCaseOfficer = "Case.CaseOfficer";
        public const string CaseHistoryOffenseType = "Case.OffenseType";
        public const string CaseHistoryCreator = "Case.Creator";
        /// <summary>
        /// This differs from CaseHistoryTimeStamp only in the casing of the constant name; both
        /// hold TimeStamp, so they address the same field.
        /// </summary>
        public const string CaseHistoryTimestamp = "TimeStamp";
        #endregion

        #region People subdocs and fields
        /// <summary>
        /// People names a field and differs from the collection name people in PeopleCollection
        /// only by case, which MongoDB treats as a different name.
        /// </summary>
        public const string People = "People";
        public const string PersonId = "_id";
        public const string PersonGuid = "Guid";
        public const string PersonEmail = "Email";
        public const string PersonFirstNameLC = "FirstNameLC";
        public const string PersonMiddleNameLC = "MiddleNameLC";
        public const string PersonLastNameLC = "LastNameLC";
        public const string PersonName = "Name";
        public const string PersonBusinessName = "BusinessName";
        public const string PersonBusinessNameLC = "BusinessNameLC";
        public const string PersonNameLC = "NameLC";
        public const string PersonOrganizationId = "OrganizationId";
        public const string PersonAlias = "Alias";
        public const string PersonAliasLC = "AliasLC";
        public const string PersonFirstName = "FirstName";
        public const string PersonLastName = "LastName";
        public const string PersonMiddleName = "MiddleName";
        public const string PersonUserId = "UserId";
        public const string PersonDriverLicence = "DriverLicence";
        public const string PersonMobilePhone = "MobilePhone";
        public const string PersonOtherPhone = "OtherPhone";
        public const string PersonDob = "Dob";
        public const string PersonRace = "Race";
        public const string PersonRaceId = "RaceId";
        public const string PersonGender = "Gender";
        public const string PersonGenderId = "GenderId";
        public const string PersonDeceased = "Deceased";
        public const string PersonJuvenile = "Juvenile";
        public const string PersonAddress = "Address";
        public const string PersonDefaultAddress = "DefaultAddress";
        public const string PersonCity = "City";
        public const string PersonState = "State";
        public const string PersonCountry = "Country";
        public const string PersonPostalCode = "PostalCode";
        public const string PersonAddressLine1 = "AddressLine1";
        public const string PersonAddressLine2 = "AddressLine2";
        public const string PersonAddressType = "AddressType";
        public const string PersonType = "PersonType";
        public const string PersonCaseNotes = "CaseNotes";
        /// <summary>
        /// AddressCity, AddressZip and the other Address names are top-level field names separate
        /// from City, State and PostalCode above; none of them is a dotted path into Address.
        /// </summary>
        public const string PersonAddressCity = "AddressCity";
        public const string PersonAddressZip = "AddressZip";
        public const string PersonAddressDate = "AddressDate";
        public const string PersonAddressState = "AddressState";
        public const string PersonAddressCountry = "AddressCountry";

        public const string PersonActive = "Active";
        /// <summary>
        /// The constant is named CreatedDateTime, but the stored field is CreateDateTime without
        /// the d, while UpdatedDateTime keeps the d.
        /// </summary>
        public const string PersonCreatedDateTime = "CreateDateTime";
        public const string PersonUpdatedDateTime = "UpdatedDateTime";
        public const string PersonIsDeleted = "IsDeleted";
        public const string PeopleNotes = "Notes";
        public const string PeopleNotesAmount = "NotesAmount";
        /// <summary>
        /// ExternalOrganizationIds and PreviousExternalOrganizationIds are separate fields;
        /// PeopleHistoryItemExternalOrgIds reaches the first through the Item subdocument of people
        /// history.
        /// </summary>
        public const string PersonExternalOrgIds = "ExternalOrganizationIds";
        public const string PersonPreviousExternalOrgIds = "PreviousExternalOrganizationIds";
        #endregion

        #region People History fields
        public const string PersonHistoryItem = "Item";
        /// <summary>
        /// Person history embeds the person as Item, so these paths start with Item.
        /// PersonHistoryId and PersonHistoryOrganizationField equal PeopleHistoryItemId and
        /// PeopleHistoryItemOrganizationIdField in the second People History region.
        /// </summary>
        public const string PersonHistoryId = "Item._id";
        public const string PersonHistoryOrganizationField = "Item.OrganizationId";
        #endregion

        /// <summary>
        /// The court order names sit outside any region, and the judge field is stored as Judge,
        /// with no Court prefix.
        /// </summary>
        public const string PersonCourtOrderNumber = "CourtOrderNumber";
        public const string PersonCourtOrderDate = "CourtOrderDate";
        public const string PersonCourtJudge = "Judge";

        #region Forms fields
        /// <summary>
        /// The item and case form paths share values, so a path built for items equals its case
        /// counterpart. Each path matches FormData elements in whichever collection is queried,
        /// selecting a document when any element has the value.
        /// </summary>
        public const string ItemFormDataOfficeId = "FormData.OfficeId";
        public const string CaseFormDataOfficeId = "FormData.OfficeId";
        public const string CaseFormDataEntityId = "FormData.EntityId";
        public const string ItemFormDataOrganizationId = "FormData.OrganizationId";
        public const string ItemFormDataEntityId = "FormData.EntityId";
        public const string CaseFormDataOrganizationId = "FormData.OrganizationId";
        public const string Media = "Media";
        public const string MediaAmount = "MediaAmount";
        #endregion

        #region People History fields
        /// <summary>
        /// In this second people history region, TimeStamp, HistoryUserId, HistoryType and
        /// MergedToPersonId are top-level fields of the history entry, and the rest reach into the
        /// embedded Item.
        /// </summary>
        public const string PeopleHistoryTimeStamp = "TimeStamp";
        public const string PeopleHistoryHistoryUserID = "HistoryUserId";
        public const string PeopleHistoryHistoryUserName = "HistoryUserName";
        public const string PeopleHistoryItemId = "Item._id";
        public const string PeopleHistoryItemOrganizationIdField = "Item.OrganizationId";
        public const string PeopleHistoryHistoryType = "HistoryType";
        public const string PeopleHistoryMergedToPersonId = "MergedToPersonId";
        public const string PeopleHistoryItem = "Item";
        public const string PeopleHistoryItemExternalOrgIds = "Item.ExternalOrganizationIds";
        public const string PeopleHistoryBusinessName = "Item.BusinessName";
        public const string PeopleHistoryBusinessNameLC = "Item.BusinessNameLC";
        public const string PeopleHistoryFirstName = "Item.FirstName";
        public const string PeopleHistoryFirstNameLC = "Item.FirstNameLC";
        public const string PeopleHistoryMiddleName = "Item.MiddleName";
        public const string PeopleHistoryMiddleNameLC = "Item.MiddleNameLC";
        public const string PeopleHistoryLastName = "Item.LastName";
        public const string PeopleHistoryLastNameLC = "Item.LastNameLC";
        public const string PeopleHistoryName = "Item.Name";
        public const string PeopleHistoryNameLC = "Item.NameLC";
        public const string PeopleHistoryDriverLicence = "Item.DriverLicence";
        public const string PeopleHistoryMobilePhone = "Item.MobilePhone";
        public const string PeopleHistoryOtherPhone = "Item.OtherPhone";
        public const string PeopleHistoryEmail = "Item.Email";
        public const string PeopleHistoryAliasLC = "Item.AliasLC";
        public const string PeopleHistoryAlias = "Item.Alias";
        public const string PeopleHistoryDob = "Item.Dob";
        public const string PeopleHistoryRace = "Item.Race";
        public const string PeopleHistoryGender = "Item.Gender";
        public const string PeopleHistoryJuvenile = "Item.Juvenile";
        public const string PeopleHistoryDeceased = "Item.Deceased";
        public const string PeopleHistoryFormDataArray = "Item.FormData";
        /// <summary>
        /// PeopleHistoryId is the history entry's own key, while PeopleHistoryItemId is the
        /// embedded person's _id; filtering on one instead of the other selects by a different key.
        /// </summary>
        public const string PeopleHistoryId = "_id";

        public const string PeopleHistoryRaceId = "Item.RaceId";
        public const string PeopleHistoryGenderId = "Item.GenderId";
        #endregion

        #region LegacyCoc fields
        /// <summary>
        /// Each value equals a LegacyCoCMongo property name, which the MongoDB driver uses as the
        /// element name by default, and _id matches the BsonId on MongoId. Renaming a property
        /// without changing its constant makes filters miss the stored field.
        /// </summary>
        public const string LegacyCoCId = "_id";
        public const string LegacyCoCItemId = "ItemId";
        public const string LegacyCoCType = "Type";
        public const string LegacyCoCIssuedFrom = "IssuedFrom";
        public const string LegacyCoCIssuedTo = "IssuedTo";
        public const string LegacyCoCLocation = "Location";
        public const string LegacyCoCCustodyId = "CustodyId";
        public const string LegacyCoCLogNum = "LogNum";
        public const string LegacyCoCItemNum = "ItemNum";
        public const string LegacyCoCOffice = "Office";
        public const string LegacyCoCNotes = "Notes";
        public const string LegacyCoCTransactionDate = "TransactionDate";
        public const string LegacyCoCTransactionActivityDate = "TransactionActivityDate";
        public const string LegacyCoCSignature = "Signature";
        public const string LegacyCoCOrganizationId = "OrganizationId";
        public const string LegacyCoCImportTime = "ImportTime";
        #endregion

        /// <summary>
        /// EntityId, HistoryId and IdField give general names to _id, the same document key that
        /// ItemId and CaseId name.
        /// </summary>
        public const string EntityId = "_id";
        public const string HistoryId = "_id";
        /// <summary>
        /// nextId is lower camel case, unlike the PascalCase fields around it, and must be written
        /// exactly as stored, since field names are case-sensitive.
        /// </summary>
        public const string SequenceNextId = "nextId";
        public const string Version = "Version";
        /// <summary>
        /// This is a value, not a field name, and it is a string, so writing it as given stores
        /// text rather than a number.
        /// </summary>
        public const string DefaultNextItemId = "1";
        /// <summary>
        /// This is the only int constant: it holds 3 and is not a field name.
        /// </summary>
        public const int MinCaseNumberLength = 3;
        public const string IdField = "_id";

        /// <summary>
        /// NotesArray equals ItemNotes, CasesNotes and PeopleNotes, which all hold Notes;
        /// CaseItemItemId holds ItemId, the same value as LegacyCoCItemId.
        /// </summary>
        public const string NotesArray = "Notes";
        public const string CaseItemItemId = "ItemId";
    }
}
