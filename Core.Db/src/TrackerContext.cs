/*
 * Entity Framework Core context over SQL Server that puts the ASP.NET Core Identity tables, keyed
 * by long, together with the application's domain tables and the data-protection key store. Saves
 * made through SaveChanges, SaveChangesAsync or their userId overloads run in two passes. In the
 * first pass, history rows for changed users are queued, every added or modified entity is
 * validated with data annotations, and the batch is written. In the second pass, history rows for
 * newly created users are queued, validated and written in a separate save. The NoHistory variants
 * skip both history and validation. Besides the entity sets and their relationship mapping, the
 * context wraps stored procedures that hand out per-organization numbers or maintain the location
 * hierarchy, a raw SQL runner, a SqlBulkCopy-based bulk insert, and a settable callback that
 * receives EF's debug log.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Core.Db.Models;
using Core.Db.Models.Auth;
using Core.Db.Models.ImportStuff;
using Core.Db.Models.TransactionByQuery;
using Core.Helpers.Locations;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.AspNetCore.DataProtection.EntityFrameworkCore;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.Extensions.Logging;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Core.Db.Mongo;
#pragma warning disable CS1591

namespace Core.Db
{
    /// <summary>
    /// The Identity generic arguments give every Identity table a long key and custom user, role,
    /// claim, login and token entity types. IDataProtectionKeyContext lets ASP.NET Core data
    /// protection persist its key ring through the DataProtectionKeys set declared below.
    /// </summary>
    public class TrackerContext : IdentityDbContext<User, CustomRole, long, CustomUserClaim, CustomUserRole, CustomUserLogin, CustomRoleClaim, CustomUserToken>, IDataProtectionKeyContext
    {
        /// <summary>
        /// The caller supplies the options, including provider and connection string. OnConfiguring
        /// below only adds logging on top of them.
        /// </summary>
        public TrackerContext(DbContextOptions<TrackerContext> options) : base(options){}

        /// <summary>
        /// Builds the context without options, so whatever creates it this way has to supply the
        /// database provider itself. OnConfiguring here contributes only the logging sink.
        /// </summary>
        protected TrackerContext() { }

        //this adds support for writing audit/history records to our tables on create/update/delete
        //the UserId of the first user in the Users set is used
        public override int SaveChanges()
        {
            // Users.First() runs a query on each call and throws InvalidOperationException when
            // the Users table has no rows. Unlike SaveChangesAsync, this path therefore needs at
            // least one user before anything can be saved.
            return SaveChanges(Users.First().Id);
        }
        /// <summary>
        /// Writes pending changes straight through the base context. No history rows are queued and
        /// ValidateModels is not run, so data-annotation rules are not checked by this call.
        /// </summary>
        public int SaveChangesNoHistory()
        {
            return base.SaveChanges();
        }

        //this adds support for writing audit/history records to our tables on create/update/delete
        //the UserId of the first user in the Users set is used
        public override async Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
        {
            // Same attribution rule as SaveChanges(): first user returned. When there are no users
            // yet, the changes are saved as SaveChangesNoHistoryAsync saves them.
            long? firstUserId = await Users.Select(u => (long?)u.Id).FirstOrDefaultAsync(cancellationToken);
            // The nullable projection above makes an empty Users table come back as null rather
            // than 0, which keeps "no users" distinct from a real Id.
            if (firstUserId == null)
                return await base.SaveChangesAsync(cancellationToken);
            // The cancellation token covers only the user lookup. SaveChangesAsync(long) takes no
            // token, and its saves run with the default one.
            return await SaveChangesAsync(firstUserId.Value);
        }

        /// <summary>
        /// Async counterpart of SaveChangesNoHistory: no history rows, no validation, and no
        /// cancellation token accepted.
        /// </summary>
        public async Task<int> SaveChangesNoHistoryAsync()
        {
            return await base.SaveChangesAsync();
        }

        /// <summary>
        /// Two-pass save attributed to userId. Example: one modified user, one added user and one
        /// unrelated added entity. Pass one writes the modified user, its history row, the new user
        /// and the other entity (4 entries). Pass two writes the new user's history row (1), so the
        /// method returns 5. No transaction is opened here, so if pass two throws, pass one's rows
        /// stay written unless a caller-owned transaction is rolled back.
        /// </summary>
        public async Task<int> SaveChangesAsync(long userId)
        {
            // History for modified and deleted users is queued before saving because deleted
            // entities are no longer tracked once the save completes. Added users are only
            // collected here; their history is built after they are written.
            List<User> createdUsers = ProcessHistoryEntities<User, UserHistory>(userId);
            // Runs after the history rows are added, so those rows are checked too. A failure
            // throws before anything is sent to the database.
            ValidateModels();
            int saveResult1 = await base.SaveChangesAsync();
            // Runs after the first save, so each new user's history is built from the entity as
            // stored, including any key or other store-generated value that EF copied back on
            // insert.
            ProcessHistoryCreatedEntities<User, UserHistory>(createdUsers, userId);
            // Entries saved in pass one are now Unchanged, so this second check effectively covers
            // the history rows that were just added.
            ValidateModels();
            int saveResult2 = await base.SaveChangesAsync();
            return saveResult1 + saveResult2 ;
        }

        /// <summary>
        /// Runs validation on all added/modified items of the current change set
        /// Exception thrown if any models do not pass validation
        /// </summary>
        private void ValidateModels()
        {
            // Every failing entity is collected before throwing, so a single exception reports all
            // problems in the change set, not just the first one.
            bool validationPassed = true;
            StringBuilder message = new StringBuilder();

            // Gets ALL added/modified items
            IEnumerable<EntityEntry> entities = ChangeTracker.Entries()
                .Where(e => e.State == EntityState.Added || e.State == EntityState.Modified).ToList();

            // The entries were materialized with ToList above, so this loop works on a snapshot of
            // the Added and Modified entries. Deleted entries are never validated.
            foreach (var item in entities.Select(e => new {e.Entity, e.State}))
            {
                var validationResults = new List<ValidationResult>();
                var context = new ValidationContext(item.Entity);
                // This three-argument overload leaves validateAllProperties false, so among
                // property attributes only [Required] is checked. Length or range attributes are
                // not evaluated. Type-level attributes and IValidatableObject run once the
                // required checks pass.
                if (!Validator.TryValidateObject(item.Entity, context, validationResults))
                {
                    // The header line reads, for example, Entity of type "User" in state
                    // "Modified" has the following validation errors:, followed by one line per
                    // member name of each failed result.
                    message.AppendLine($"Entity of type \"{item.Entity.GetType().Name}\" in state \"{item.State}\" " + "has the following validation errors:");
                    foreach (var error in validationResults)
                    {
                        // A result whose MemberNames is empty adds no detail line, so for it only
                        // the entity header records that validation failed.
                        foreach (string memberName in error.MemberNames)
                        {
                            message.AppendLine($"- Property: \"{memberName}\", Error: \"{error.ErrorMessage}\"");
                        }
                    }
                    validationResults.Clear();
                    validationPassed = false;
                }
            }

            if (!validationPassed)
            {
                // Thrown before the base save, so the pending changes stay tracked and unsaved,
                // and a caller that catches it can correct the entities and save again. When the
                // second validation of a two-pass save throws, pass one has already been written.
                throw new ValidationException(message.ToString());
            }
        }
        /// <summary>
        /// Synchronous twin of SaveChangesAsync(long), with the same two passes, the same
        /// validation points and the same summed entry count.
        /// </summary>
        public virtual int SaveChanges(long userId)
        {
            List<User> createdUsers = ProcessHistoryEntities<User, UserHistory>(userId);
            ValidateModels();
            // Pass one writes the caller's changes together with the history rows for modified and
            // deleted users.
            var saveResult1  = base.SaveChanges();
            ProcessHistoryCreatedEntities<User, UserHistory>(createdUsers, userId);
            ValidateModels();
            // Pass two writes what is pending after pass one, which is normally just the history
            // rows for users created in pass one.
            var saveResult2 = base.SaveChanges();
            return saveResult1 + saveResult2;
        }
        
        //Gets all entities of type T that have been modified in the current changeset and generates a corresponding History entry of type K to be added when we next SaveChanges()
        private List<T> ProcessHistoryEntities<T, K>(long UserId) where T : class, IHasHistory<K> where K : class, IHistory
        {
            // Added entities are set aside and returned instead of getting history now. The caller
            // builds their history after the first save.
            List<T> createdEntities = new List<T>();
            // Entries<T>() yields only tracked entries, never Detached ones, so once Unchanged is
            // excluded the only states left are Added, Modified and Deleted.
            foreach (var entry in ChangeTracker.Entries<T>().Where( e => e.State != EntityState.Unchanged ))
            {
                if (entry.State == EntityState.Added)
                {
                    createdEntities.Add(entry.Entity);
                    continue;
                }
                else
                {
                    K history;
                    // Modified and Deleted get identical handling: one history row each, stamped
                    // with UserId and added to its set, so the row is inserted in the same save as
                    // the change it records.
                    if (entry.State == EntityState.Modified)
                    {
                        history = entry.Entity.CreateHistoryEntity();
                        history.HistoryUserId = UserId;
                        // Set<K>() resolves the set registered for the history type, for example
                        // UserHistories for UserHistory, so no per-type property is needed here.
                        Set<K>().Add(history);
                    }
                    else if (entry.State == EntityState.Deleted)
                    {
                        history = entry.Entity.CreateHistoryEntity();
                        history.HistoryUserId = UserId;
                        Set<K>().Add(history);
                    }
                }
            }
            return createdEntities;
        }

        /// <summary>
        /// Second half of the history step: one stamped history row per entity collected by
        /// ProcessHistoryEntities. An empty list adds nothing, so pass two then saves only whatever
        /// else is still pending.
        /// </summary>
        private void ProcessHistoryCreatedEntities<T, K>(List<T> createdEntities, long UserId) where T : class, IHasHistory<K> where K : class, IHistory
        {
            foreach (T entity in createdEntities)
            {
                K history = entity.CreateHistoryEntity();
                history.HistoryUserId = UserId;
                Set<K>().Add(history);
            }
        }

        public virtual DbSet<RecentCase> RecentCases { get; set; }

        public DbSet<ActiveDirectoryConfig> ActiveDirectoryConfigs { get; set;}
        public DbSet<BlockedIpAddress> BlockedIpAddresses { get; set; }
        
        public DbSet<IpWhitelist> IpWhitelists { get; set; }
        
        public DbSet<MaintenanceMode> MaintenanceModes { get; set; }
        public DbSet<OrgSamlSettings> OrgSamlSettings { get; set; }

        public virtual DbSet<RefreshToken> RefreshTokens { get; set; }
        public virtual DbSet<LoginLog> LoginLogs { get; set; }
        public virtual DbSet<UserGroupUser> UserGroupUsers { get; set; }
        public virtual DbSet<UserGroup> UserGroups { get; set; }
 
        public virtual DbSet<UserSupervisor> UserSupervisors { get; set; }
        public virtual DbSet<UserOfficePermission> UserOfficePermissions { get; set; }
        /// <summary>
        /// Receives the history rows that the save methods create for User through
        /// Set&lt;UserHistory&gt;().
        /// </summary>
        public virtual DbSet<UserHistory> UserHistories { get; set; }

        public DbSet<MyDataWidget> MyDataWidgets { get; set; }
        public DbSet<Dashboard> Dashboards { get; set; }

        public virtual DbSet<Gender> Genders { get; set; }
        public virtual DbSet<Race> Races { get; set; }

        public DbSet<PersonItem> PersonItems { get; set; }
        public virtual DbSet<PersonType> PersonTypes { get; set; }

        public virtual DbSet<AddressPeople> AddressPeoples { get; set; }
        public virtual DbSet<AddressHistory> AddressHistories { get; set; }

        public virtual DbSet<OffenseType> OffenseTypes { get; set; }
        public virtual DbSet<Location> Locations { get; set; }
        /// <summary>
        /// Mapped as keyless in OnModelCreating, so its rows can be queried but are never tracked
        /// or saved through this set.
        /// </summary>
        public virtual DbSet<LocationHierarchy> LocationHierarchy { get; set; }
        public DbSet<Models.Hierarchy> LocationHierarchyView { get; set; }
        public DbSet<LocationQueryViewModel> LocationQueryView { get; set; }

        public virtual DbSet<ItemStatus> Statuses { get; set; }
        public virtual DbSet<Category> Categories { get; set; }
        public DbSet<CustomDropdownCategory> CustomDropdownCategories { get; set; }
        public virtual DbSet<CategoryOrganization> CategoryOrganizations { get; set; }
        public DbSet<CategoryForm> CategoryForms { get; set; }
        public DbSet<PersonTypeForm> PersonTypeForms { get; set; }
        public DbSet<UserForm> UserForms { get; set; }
        public DbSet<NoteCategoryOrganization> NoteCategoryOrganizations { get; set; }
        public virtual DbSet<OffenseTypeOrganization> OffenseTypeOrganizations { get; set; }
        public virtual DbSet<PersonTypeOrganization> PersonTypeOrganizations { get; set; }
        public DbSet<SplitConfig> SplitConfigs { get; set; }
        public DbSet<OffenseTypeForm> OffenseTypeForms { get; set; }

        public virtual DbSet<Workflow> Workflows { get; set; }
        public virtual DbSet<WorkflowFilter> WorkflowFilters { get; set; }
        public DbSet<WorkflowOffice> WorkflowOffices { get; set; }
        public DbSet<WorkflowUser> WorkflowUsers { get; set; }
        public DbSet<WorkflowUserGroup> WorkflowUserGroups { get; set; }
        public DbSet<WorkflowTag> WorkflowTags { get; set; }

        public virtual DbSet<Form> Forms { get; set; }
        public DbSet<FormEsMap> FormEsMaps { get; set; }
        public virtual DbSet<FormItem> FormItems { get; set; }
        public virtual DbSet<FormOption> FormOptions { get; set; }

        public DbSet<DataVisibilityModel> DataVisibilityModels { get; set; }
        public DbSet<OrganizationForm> OrganizationForms { get; set; }
        public virtual DbSet<Organization> Organizations { get; set; }
        public DbSet<OrganizationItemSharingAccess> OrganizationItemSharingAccesses { get; set; }
        public DbSet<SignatureConfiguration> SignatureConfigurations { get; set; }
        public virtual DbSet<CaseNumberConfiguration> CaseNumberConfigurations { get; set; }
        public virtual DbSet<CaseNumberOfficeConfiguration> CaseNumberOfficeConfigurations { get; set; }
        public virtual DbSet<CustodyReasonOrganization> CustodyReasonOrganizations { get; set; }
        public virtual DbSet<Office> Offices { get; set; }
        public DbSet<OrganizationField> OrganizationFields { get; set; }
        public DbSet<OrganizationFieldsMapping> OrganizationFieldsMappings { get; set; }
        public virtual DbSet<OrgAdmin> OrgAdmins { get; set; }
        public virtual DbSet<CurrentLicenseUsage> CurrentLicenseUsages { get; set; }

        public virtual DbSet<CustodyReason> CustodyReasons { get; set; }
        public virtual DbSet<NoteCase> NoteCases { get; set; }
        public virtual DbSet<NoteItem> NoteItems { get; set; }
        public virtual DbSet<NoteTask> NoteTasks { get; set; }
        public virtual DbSet<NoteView> Notes { get; set; }
        public DbSet<NoteCategory> NoteCategories { get; set; }
        public virtual DbSet<NotePerson> NotePersons { get; set; }
        public DbSet<ImportedNote> ImportedNotes { get; set; }
        public DbSet<NoteHistoryCase> NoteHistoryCases { get; set; }
        public DbSet<NoteHistoryItem> NoteHistoryItems { get; set; }
        public virtual DbSet<NoteHistoryPerson> NoteHistoryPersons { get; set; }
        public virtual DbSet<NoteHistoryTask> NoteHistoryTasks { get; set; }
        public virtual DbSet<NoteSharedItem> NoteSharedItem { get; set; }
        public virtual DbSet<NoteViewModel> NotesForSuperSearch { get; set; } //all of the above note tables joined - read only vw used to popualte Mongo DB from

        public virtual DbSet<Group> Groups { get; set; }
        public virtual DbSet<GroupUser> GroupUsers { get; set; }
        public DbSet<GroupLocation> GroupLocations { get; set; }
        public virtual DbSet<ExportJob> ExportJobs { get; set; }
        public DbSet<DataDeleteJob> DataDeleteJobs { get; set; }
        public virtual DbSet<PeopleMergeJob> PeopleMergeJobs { get; set; }
        public DbSet<CustomString> CustomStrings { get; set; }
        public DbSet<LanguageTemplate> LanguageTemplates { get; set; }
        public DbSet<CustomStringName> CustomStringNames { get; set; }
        public DbSet<CustomStringValue> CustomStringValues { get; set; }
        public DbSet<OrganizationLanguageTemplate> OrganizationLanguageTemplates { get; set; }

        public virtual DbSet<CaseLevelPermissionsEntity> CaseLevelPermissionsEntities { get; set; }
        public virtual DbSet<UserCaseLevelPermission> UserCaseLevelPermissions { get; set; }
        public virtual DbSet<UserGroupCaseLevelPermission> UserGroupCaseLevelPermissions { get; set; }
        public virtual DbSet<GroupCaseLevelPermission> GroupCaseLevelPermissions { get; set; }

        public virtual DbSet<ACLOrganizations> ACLOrganizations { get; set; }

        public virtual DbSet<ItemId> ItemIds { get; set; }
        public virtual DbSet<CheckOutItem> CheckOutItems { get; set; }
        public virtual DbSet<CheckOut> CheckOuts { get; set; }
        public DbSet<CheckoutQuery> CheckoutQueries { get; set; }
        public virtual DbSet<CheckOutReason> CheckOutReasons { get; set; }
        public DbSet<CheckOutReasonOrganization> CheckoutReasonOrganizations { get; set; }
        public virtual DbSet<DisposalMethod> DisposalMethods { get; set; }
        public virtual DbSet<DisposalMethodOrganization> DisposalMethodOrganizations { get; set; }
        public DbSet<DisposalItem> DisposalItems { get; set; }
        public DbSet<Disposal> Disposals { get; set; }
        public DbSet<DisposalQuery> DisposalQueries { get; set; }
        public DbSet<CheckIn> CheckIns { get; set; }
        public DbSet<CheckinQuery> CheckinQueries { get; set; }
        public DbSet<CheckInHistory> CheckInHistories { get; set; }
        public DbSet<CheckInItem> CheckInItems { get; set; }
        public DbSet<Move> Moves { get; set; }
        public DbSet<MoveItem> MoveItems { get; set; }
        public DbSet<MoveQuery> MoveQueries { get; set; }
        public DbSet<Transfer> Transfers { get; set; }
        public DbSet<TransferQuery> TransferQueries { get; set; }
        public DbSet<TransferItem> TransferItems { get; set; }

        public virtual DbSet<CaseItem> CaseItems { get; set; }
        public virtual DbSet<CasePerson> CasePersons { get; set; }
        public DbSet<CaseId> CaseIds { get; set; }

        public virtual DbSet<Tsk> Tsks { get; set; }
        public virtual DbSet<TaskAttachment> TaskAttachments { get; set; }
        public DbSet<TskForm> TskForms { get; set; }
        public DbSet<TskFormValue> TskFormValues { get; set; }
        public virtual DbSet<TasksSettingsConfiguration> TasksSettingsConfigurations { get; set; }
        public virtual DbSet<TskUser> TskUsers { get; set; }
        public virtual DbSet<UserGroupTsk> UserGroupTsks { get; set; }
        public virtual DbSet<TskGroup> TskGroups { get; set; }
        public virtual DbSet<TaskSubType> TaskSubTypes { get; set; }
        public virtual DbSet<TaskType> TaskTypes { get; set; }
        public virtual DbSet<TaskAction> TaskActions { get; set; }
        public virtual DbSet<TaskTemplate> TaskTemplates { get; set; }

        public DbSet<MediaAllowedType> MediaAllowedTypes { get; set; }
        public virtual DbSet<Medium> Media { get; set; }
        public virtual DbSet<MediumSharedItem> MediumSharedItem { get; set; }
        public DbSet<MediaFolder> MediaFolders { get; set; }
        public DbSet<MediaFoldersTree> MediaFoldersTree { get; set; }
        public virtual DbSet<MediaCategory> MediaCategories { get; set; }
        public DbSet<MediaCategoryOrganization> MediaCategoryOrganizations { get; set; }
        public virtual DbSet<UserTitle> UserTitles { get; set; }
        public DbSet<UserTitleOrganization> UserTitleOrganizations { get; set; }
        public DbSet<MediaEmail> MediaEmails { get; set; }
        public DbSet<MediaEmailCollection> MediaEmailCollections { get; set; }
        public DbSet<MediaEmailCollectionCoC> MediaEmailCollectionCoCs { get; set; }
        public DbSet<ImportedMedium> ImportedMediums { get; set; }

        public virtual DbSet<OnPremiseServer> OnPremiseServers { get; set; }
        public virtual DbSet<MediumCoC> MediumCoCs { get; set; }
        /// <summary>
        /// Keyless in OnModelCreating: usable for queries only, with no change tracking.
        /// </summary>
        public DbSet<ChainOfCustodyViewModel> ChainOfCustody { get; set; }
        public DbSet<MediaUpload> MediaUploads { get; set; }
        public DbSet<ReportJob> ReportJobs { get; set; }
        public virtual DbSet<Report> Reports { get; set; }
        public DbSet<CategoryReport> CategoryReports { get; set; }

        public DbSet<DashboardGraphDatum> DashboardGraphData { get; set; }
        public DbSet<DiscrepancyReportSummary> DiscrepancyReportSummaries { get; set; }
        public DbSet<DiscrepancyReportScannedItem> DiscrepancyReportsScannedItems { get; set; }
        public DbSet<DiscrepancyReportResult> DiscrepancyReportResults { get; set; }

        public DbSet<FollowUpDays> FollowUpDays { get; set; }
        public DbSet<PersonViewConfiguration> PersonViewConfigurations { get; set; }

        public DbSet<SavedSearch> SavedSearches { get; set; }
        public DbSet<TagModelSavedSearch> TagModelSavedSearches { get; set; }
        public DbSet<TemplateWidgetSavedSearch> TemplateWidgetSavedSearches { get; set; }
        public DbSet<SavedSearchesDependency> SavedSearchesDependencies { get; set; }

        public virtual DbSet<AddressType> AddressTypes { get; set; }
        public virtual DbSet<Country> Countries { get; set; }
        public virtual DbSet<State> States { get; set; }

        public DbSet<MediumCheckIn> MediumCheckIns { get; set; }
        public DbSet<MediumCheckOut> MediumCheckOuts { get; set; }
        public DbSet<MediumMove> MediumMoves { get; set; }
        public DbSet<MediumTransfer> MediumTransfers { get; set; }
        public DbSet<MediumDisposal> MediumDisposals { get; set; }

        public virtual DbSet<BarcodeType> BarcodeTypes { get; set; }
        public DbSet<BarcodeItem> BarcodeItems { get; set; }
        public DbSet<BarcodeLocation> BarcodeLocations { get; set; }

        //Tags
        public virtual DbSet<TagModel> Tags { get; set; }
        public virtual DbSet<TagModel> TagModels { get; set; }
        public virtual DbSet<TagGroup> TagGroups { get; set; }
        public virtual DbSet<TagGroupTag> TagGroupTags { get; set; }
        public virtual DbSet<TagGroupUser> TagGroupUsers { get; set; }
        public virtual DbSet<TagModelCount> TagModelCounts { get; set; }

        public DbSet<ImportFormField> ImportFormFields { get; set; }
        public DbSet<DictionaryItem> DictionaryItems { get; set; }
        public DbSet<ImportQueue> ImportQueues { get; set; }
        public DbSet<ImportedUser> ImportedUsers { get; set; }
        public DbSet<FlatImport> FlatImports { get; set; }
        public DbSet<FlatImportCell> FlatImportCells { get; set; }

        public virtual DbSet<ImportCustomMap> ImportCustomMaps { get; set; }
        public virtual DbSet<ImportedItem> ImportedItems { get; set; }
        public DbSet<ImportedCase> ImportedCases { get; set; }
        public DbSet<AutoDispositionSetting> AutoDispositionSettings { get; set; }
        public DbSet<ImportedPerson> ImportedPersons { get; set; }

        public virtual DbSet<AutoDispoJob> AutoDispoJobs { get; set; }
        public virtual DbSet<AutoDispoJobResult> AutoDispoJobResults { get; set; }
        public DbSet<AutoDispoReviewDatesSettings> AutoDispoReviewDatesSettings { get; set; }
        
        public virtual DbSet<ModelTypeModel> ModelTypeModels { get; set; } // for Super Search's OmniSearch page

        public DbSet<Alert> Alerts { get; set; }

        //This is for Audit/Inventory's ReportCategory dropdowns
        public DbSet<AuditItem> AuditItems { get; set; }
        public DbSet<Audit> Audits { get; set; }

        //These two are for our Software Update page
        public DbSet<SystemUpdate> SystemUpdates { get; set; }
        public DbSet<Announcement> Announcements { get; set; }

        public DbSet<AgencyUser> AgencyUsers { get; set; }
        public DbSet<ConsultantOwner> ConsultantOwners { get; set; }

        public DbSet<Project> Projects { get; set; }
        public DbSet<ProjectType> ProjectTypes { get; set; }
        public DbSet<ProjectStatus> ProjectStatus { get; set; }
        public DbSet<ProjectAgencyUser> ProjectAgencyUsers { get; set; }
        public DbSet<ProjectConsultantOwner> ProjectConsultantOwners { get; set; }

        public DbSet<AccessTypeModel> AccessTypeModels { get; set; }
        public DbSet<CustomImport> CustomImports { get; set; }
        public DbSet<CustomView> CustomViews { get; set; }
        public DbSet<CustomViewColumn> CustomViewColumns { get; set; }
        public DbSet<DiscrepancyReportScannedItem> DiscrepancyReportScannedItems { get; set; }
        public DbSet<RandomAudit> RandomAudits { get; set; }
        public DbSet<RandomAuditItem> RandomAuditItems { get; set; }
        public DbSet<RandomAuditItemExtraBarcode> RandomAuditItemExtraBarcodes { get; set; }
        /// <summary>
        /// Also keyless in OnModelCreating, so it serves reads only.
        /// </summary>
        public DbSet<LocationAndSublocationsGuidBarcode> LocationAndSublocationQuery { get; set; }
        public DbSet<StatisticsWidgetResult> StatisticsWidgetResults { get; set; }
        public DbSet<TemplateWidget> TemplateWidgets { get; set; }

        public DbSet<DispositionAuthorizationAction> DispositionAuthorizationActions { get; set; }
        public DbSet<DispositionAuthorizationSecondaryAction> DispositionAuthorizationSecondaryActions { get; set; }
        public DbSet<DispositionAuthorizationTaskSupervisor> DispositionAuthorizationTaskSupervisors { get; set; }
        public DbSet<RequiredSecondaryApproval> RequiredSecondaryApprovals { get; set; }
        public DbSet<RequiredTertiaryApproval> RequiredTertiaryApprovals { get; set; }
        public DbSet<DispositionApprovalUser> DispositionApprovalUsers { get; set; }
        public DbSet<DispositionApprovalUserGroup> DispositionApprovalUserGroups { get; set; }

        public virtual DbSet<VerificationStatus> VerificationStatus { get; set; }
        public virtual DbSet<VerificationField> VerificationFields { get; set; }
        public virtual DbSet<Verification> Verifications { get; set; }
        public virtual DbSet<OrganizationVerificationField> OrganizationVerificationFields { get; set; }

        public DbSet<SLA> SLAs { get; set; }
        public DbSet<SlaAcceptance> SlaAcceptances { get; set; }
        public DbSet<PhotoUser> PhotoUsers { get; set; }
        public DbSet<PhotoOffice> PhotoOffices { get; set; }

        /// <summary>
        /// Required member of IDataProtectionKeyContext; ASP.NET Core data protection reads and
        /// writes its key ring through this set.
        /// </summary>
        public DbSet<DataProtectionKey> DataProtectionKeys { get; set; }
        public DbSet<Division> Divisions { get; set; }
        public DbSet<Unit> Units { get; set; }

        public virtual DbSet<DispositionAuthorizationStatus> DispositionAuthorizationStatuses { get; set; }
        public DbSet<AzureFunctionRequest> AzureFunctionRequests { get; set; }

        public virtual async Task<long> GetNextOrgItemHistoryId(long orgId, long itemCount)
        {


            SqlParameter[] sqlParams = {
                 new SqlParameter("@returnVal", SqlDbType.BigInt)
                 {
                     // An output parameter only gets its value after the command has run, which is
                     // why it is read after the await.
                     Direction = ParameterDirection.Output
                 },
                 new SqlParameter("@orgId", orgId)
                 {
                     Direction = ParameterDirection.Input
                 },
                 new SqlParameter("@itemCount", itemCount)
                 {
                     Direction = ParameterDirection.Input
                 }
            };
            await Database.ExecuteSqlRawAsync("exec GetNextOrgItemHistoryIdWithIncrement @orgId, @itemCount, @returnVal OUTPUT", sqlParams);

            // Unboxes the output. If the procedure returns NULL, the value arrives as DBNull.Value
            // and this cast throws InvalidCastException.
            return (long)sqlParams[0].Value;
        }




        public virtual async Task<long> SetNextOrgItemHistoryId(long orgId, long recordsToIncrement)
        {
            SqlParameter[] sqlParams = {
                 new SqlParameter("@returnVal", SqlDbType.BigInt)
                 {
                     Direction = ParameterDirection.Output
                 },
                 new SqlParameter("@OrgId", orgId)
                 {
                     Direction = ParameterDirection.Input
                 },
                 new SqlParameter("@incrementAmount", recordsToIncrement)
                 {
                     Direction = ParameterDirection.Input
                 }
            };


             await Database.ExecuteSqlRawAsync("exec SetNextOrgItemHistoryId @orgId, @incrementAmount, @returnVal OUTPUT", sqlParams);

            return (long)sqlParams[0].Value;

        }
        /// <summary>
        /// Gets the next container number for orgId from the GetNextContainerNumber procedure's
        /// BIGINT output and returns it as text; for example, an output of 1042 becomes "1042".
        /// </summary>
        public virtual async Task<string> GetNextContainerNumber(long orgId)
        {
            SqlParameter[] sqlParams = {
                 new SqlParameter("@orgId", orgId)
                 {
                     Direction = ParameterDirection.Input
                 },
                 new SqlParameter("@nextContainerNumber", SqlDbType.BigInt)
                 {
                     Direction = ParameterDirection.Output
                 }
            
            };
            
           await Database.ExecuteSqlRawAsync("EXEC GetNextContainerNumber @orgId, @nextContainerNumber OUTPUT", sqlParams);
           // The output parameter is second in this array, so index 1 is read. The index follows
           // the array order, not the order in the EXEC text.
           long result = (long) sqlParams[1].Value;
           return result.ToString();
        }
        
        /// <summary>
        /// Runs the given text as one command with no parameters and returns the row count the
        /// provider reports. SQL Server reports -1 for statements that affect no rows in the count,
        /// such as DDL or batches run with NOCOUNT on.
        /// </summary>
        public virtual async Task<int> ExecuteRawSql(string sql)
        {
            return await Database.ExecuteSqlRawAsync(sql);
        }
        public virtual DbSet<SystemService> SystemServices { get; set; }

        /// <summary>
        ///  This method bulk inserts data to tableName based on the T type(the objects of some type)
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="list"></param>
        /// <typeparam name="T"></typeparam>
        public virtual void BulkInsert<T>(string tableName, IList<T> list)
        {
            using System.Data.SqlClient.SqlBulkCopy sqlBulkCopy = new System.Data.SqlClient.SqlBulkCopy(this.Database.GetConnectionString());
            // Sends everything as one batch: BatchSize equals the item count, and an empty list
            // gives 0, which SqlBulkCopy also treats as a single batch. The copier opens its own
            // connection from the connection string, so it takes no part in any transaction open
            // on this context.
            sqlBulkCopy.BatchSize = list.Count;
            sqlBulkCopy.DestinationTableName = tableName;
            DataTable table = new DataTable();
            // Only simple properties become columns: those whose type is in the System namespace
            // (int, string, DateTime, Nullable<T> and so on) or is an enum. For example, Id long,
            // Name string, Count int?, Status enum and Tags List<Tag> give the columns Id, Name,
            // Count and Status; Tags is dropped because its type is in System.Collections.Generic.
            PropertyDescriptor[] properties = TypeDescriptor.GetProperties(typeof(T)).Cast<PropertyDescriptor>()
                .Where(propertyInfo => propertyInfo.PropertyType.Namespace.Equals("System")
                                       || propertyInfo.PropertyType.IsEnum).ToArray();

            foreach (var propertyInfo in properties)
            {
                // Both the source and destination columns are mapped by property name, so the
                // target table needs a column with each kept property's exact name. Table columns
                // that no property maps to receive nothing from the copy.
                sqlBulkCopy.ColumnMappings.Add(propertyInfo.Name, propertyInfo.Name);
                // A DataColumn cannot be typed Nullable<T>, so the underlying type is used; an
                // int? property becomes an int column.
                table.Columns.Add(propertyInfo.Name, Nullable.GetUnderlyingType(propertyInfo.PropertyType) ?? propertyInfo.PropertyType);
            }

            // One buffer is reused for every row. Rows.Add copies its values into a new DataRow,
            // so overwriting the buffer for the next item leaves earlier rows unchanged.
            object[] values = new object[properties.Length];

            foreach (var item in list)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // values[i] lines up with the i-th column added above because both loops walk
                    // the same properties array in the same order.
                    values[i] = properties[i].GetValue(item);
                }

                table.Rows.Add(values);
            }

            // Every row is built in memory before this single WriteToServer call, so memory use
            // grows with the size of the list.
            sqlBulkCopy.WriteToServer(table);
        }

        /// <summary>
        /// Configures what convention alone does not settle: composite keys for join tables, which
        /// collection each navigation pairs with, delete behaviours, keyless query types, explicit
        /// table names and one index.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {

            // Join entity between users and groups. The pair is the key, so a user appears in a
            // given group at most once, and each side gets its own collection of links.
            modelBuilder.Entity<GroupUser>().HasKey(table => new {table.User_Id, table.Group_Id});
            modelBuilder.Entity<GroupUser>().HasOne(x => x.User).WithMany(x => x.Groups);
            modelBuilder.Entity<GroupUser>().HasOne(x => x.Group).WithMany(x => x.Users);

            modelBuilder.Entity<GroupLocation>().HasKey(table => new { table.Group_Id, table.Location_Id });
            modelBuilder.Entity<GroupLocation>().HasOne(x => x.Location).WithMany(x => x.GroupLocations);
            modelBuilder.Entity<GroupLocation>().HasOne(x => x.Group).WithMany(x => x.Locations);

            // The two navigations are paired with separate collections, GroupCaseLevelPermissions
            // and GroupCaseLevelPermissions2, so each relationship keeps its own foreign key and
            // reverse collection.
            modelBuilder.Entity<GroupCaseLevelPermission>().HasOne(x => x.InitialPermissionGroup).WithMany(g => g.GroupCaseLevelPermissions);
            modelBuilder.Entity<GroupCaseLevelPermission>().HasOne(x => x.PermissionGroup).WithMany(g => g.GroupCaseLevelPermissions2);
            modelBuilder.Entity<UserCaseLevelPermission>().HasOne(x => x.PermissionGroup).WithMany(g => g.UserCaseLevelPermissions);
            modelBuilder.Entity<UserGroupCaseLevelPermission>().HasOne(x => x.PermissionGroup).WithMany(g => g.UserGroupCaseLevelPermissions);

            modelBuilder.Entity<Office>().HasOne(x => x.Organization).WithMany(x => x.Offices);

            // Same join-table pattern as above: the category and organization pair is the key and
            // each side exposes its collection. Most of the *Organization entities below follow
            // it.
            modelBuilder.Entity<CategoryOrganization>().HasKey(table => new { table.Category_Id, table.Organization_Id });
            modelBuilder.Entity<CategoryOrganization>().HasOne(x => x.Organization).WithMany(x => x.ItemCategories);
            modelBuilder.Entity<CategoryOrganization>().HasOne(x => x.Category).WithMany(x => x.Organizations);

            // ClientCascade: when an organization is deleted, EF itself deletes tracked sharing
            // rows that name it as source or destination, while the database foreign key does not
            // cascade. WithMany() without an argument gives Organization no collection for these
            // rows.
            modelBuilder.Entity<OrganizationItemSharingAccess>().HasOne(x => x.SourceOrganization).WithMany().OnDelete(DeleteBehavior.ClientCascade);
            modelBuilder.Entity<OrganizationItemSharingAccess>().HasOne(x => x.DestinationOrganization).WithMany().OnDelete(DeleteBehavior.ClientCascade);

            // ClientSetNull: deleting an organization clears the destination foreign key on
            // tracked checkouts, while the database takes no action of its own.
            modelBuilder.Entity<CheckOut>().HasOne(x => x.DestinationOrganization).WithMany().OnDelete(DeleteBehavior.ClientSetNull);

            modelBuilder.Entity<CustodyReasonOrganization>().HasKey(table => new { table.CustodyReason_Id, table.Organization_Id });
            modelBuilder.Entity<CustodyReasonOrganization>().HasOne(x => x.Organization).WithMany(x => x.CustodyReasons);
            modelBuilder.Entity<CustodyReasonOrganization>().HasOne(x => x.CustodyReason).WithMany(x => x.Organizations);

            modelBuilder.Entity<NoteCategoryOrganization>().HasKey(table => new { table.NoteCategory_Id, table.Organization_Id });
            modelBuilder.Entity<NoteCategoryOrganization>().HasOne(x => x.Organization).WithMany(x => x.NoteCategories);
            modelBuilder.Entity<NoteCategoryOrganization>().HasOne(x => x.Category).WithMany(x => x.Organizations);

            modelBuilder.Entity<OffenseTypeOrganization>().HasKey(table => new { table.OffenseType_Id, table.Organization_Id });
            modelBuilder.Entity<OffenseTypeOrganization>().HasOne(x => x.Organization).WithMany(x => x.OffenseTypes);
            modelBuilder.Entity<OffenseTypeOrganization>().HasOne(x => x.Offense).WithMany(x => x.Organizations);

            modelBuilder.Entity<PersonTypeOrganization>().HasKey(table => new { table.PersonType_Id, table.Organization_Id });
            modelBuilder.Entity<PersonTypeOrganization>().HasOne(x => x.Organization).WithMany(x => x.PersonTypes);
            modelBuilder.Entity<PersonTypeOrganization>().HasOne(x => x.PersonType).WithMany(x => x.Organizations);

            modelBuilder.Entity<WorkflowUser>().HasOne(x => x.Workflow).WithMany(x => x.UsersSelected);
            modelBuilder.Entity<WorkflowUser>().HasOne(x => x.User).WithMany(x => x.WorkflowsSelected);

            // The key is the ChildId and ParentId pair, so each link is stored once. Parents and
            // Children let a saved search be navigated in both directions.
            modelBuilder.Entity<SavedSearchesDependency>().HasKey(table => new { table.ChildId, table.ParentId });
            modelBuilder.Entity<SavedSearchesDependency>().HasOne(x => x.Child).WithMany(ss => ss.Parents);
            modelBuilder.Entity<SavedSearchesDependency>().HasOne(x => x.Parent).WithMany(ss => ss.Children);

            modelBuilder.Entity<TagModelSavedSearch>().HasKey(table => new { table.TagModel_Id, table.SavedSearch_Id });
            modelBuilder.Entity<TagModelSavedSearch>().HasOne(x => x.SavedSearch).WithMany(ss => ss.TagModelSavedSearches);
            modelBuilder.Entity<TagModelSavedSearch>().HasOne(x => x.Tag).WithMany(ss => ss.TagModelSavedSearches);

            // The item-transaction joins (check-out, disposal, check-in, move, transfer) share one
            // pattern: the transaction Id and ItemId pair is the key, so an item appears at most
            // once per transaction.
            modelBuilder.Entity<CheckOutItem>().HasKey(table => new { table.CheckOutId, table.ItemId });
            modelBuilder.Entity<CheckOutItem>().HasOne(x => x.ItemIdModel).WithMany(x => x.CheckOuts);
            modelBuilder.Entity<CheckOutItem>().HasOne(x => x.CheckOut).WithMany(x => x.ItemIds);

            modelBuilder.Entity<DisposalItem>().HasKey(table => new { table.DisposalId, table.ItemId });
            modelBuilder.Entity<DisposalItem>().HasOne(x => x.ItemIdModel).WithMany(x => x.Disposals);
            modelBuilder.Entity<DisposalItem>().HasOne(x => x.Disposal).WithMany(x => x.ItemIds);

            modelBuilder.Entity<CheckInItem>().HasKey(table => new { table.CheckInId, table.ItemId });
            modelBuilder.Entity<CheckInItem>().HasOne(x => x.ItemIdModel).WithMany(x => x.CheckIns);
            modelBuilder.Entity<CheckInItem>().HasOne(x => x.CheckIn).WithMany(x => x.ItemIds);

            modelBuilder.Entity<MoveItem>().HasKey(table => new { table.MoveId, table.ItemId });
            modelBuilder.Entity<MoveItem>().HasOne(x => x.ItemIdModel).WithMany(x => x.Moves);
            modelBuilder.Entity<MoveItem>().HasOne(x => x.Move).WithMany(x => x.ItemIds);

            modelBuilder.Entity<TransferItem>().HasKey(table => new { table.TransferId, table.ItemId });
            modelBuilder.Entity<TransferItem>().HasOne(x => x.ItemIdModel).WithMany(x => x.Transfers);
            modelBuilder.Entity<TransferItem>().HasOne(x => x.Transfer).WithMany(x => x.ItemIds);

            modelBuilder.Entity<UserGroupUser>().HasKey(table => new { table.UserGroup_Id, table.User_Id });
            modelBuilder.Entity<UserGroupUser>().HasOne(x => x.User).WithMany(x => x.UserGroups);
            modelBuilder.Entity<UserGroupUser>().HasOne(x => x.UserGroup).WithMany(x => x.Users);

            // One FollowUpDays row per organization and offense type pair.
            modelBuilder.Entity<FollowUpDays>().HasKey(f => new { f.OrganizationId, f.OffenseTypeId});

            modelBuilder.Entity<UserGroupTsk>().HasKey(table => new { table.UserGroup_Id, table.Tsk_Id });
            modelBuilder.Entity<UserGroupTsk>().HasOne(x => x.UserGroup).WithMany(x => x.UserGroupTasks);
            modelBuilder.Entity<UserGroupTsk>().HasOne(x => x.Tsk).WithMany(x => x.UserGroups);

            modelBuilder.Entity<UserSupervisor>().HasOne(x => x.User).WithMany(x => x.UserSupervisors);
            modelBuilder.Entity<TskGroup>().HasKey(x => new { x.Tsk_Id, x.Group_Id });
            modelBuilder.Entity<TskGroup>().HasOne(x => x.Tsk).WithMany(x => x.AssignedGroups);
            modelBuilder.Entity<TskGroup>().HasOne(x => x.Group).WithMany(x => x.TaskGroups);

            modelBuilder.Entity<DispositionAuthorizationTaskSupervisor>().HasKey(table => new { table.Tsk_Id, table.UserSupervisor_Id });

            modelBuilder.Entity<TskUser>().HasKey(table => new { table.Tsk_Id, table.User_Id });
            modelBuilder.Entity<TskUser>().HasOne(x => x.Task).WithMany(x => x.AssignedUsers);
            modelBuilder.Entity<TskUser>().HasOne(x => x.User).WithMany(x => x.UserTasks);

            //TskForm 
            modelBuilder.Entity<TskForm>()
                .HasMany(f => f.FormValues)
                .WithOne(v => v.TskForm)
                .IsRequired()
                .HasForeignKey(v => v.TskFormId)
                .OnDelete(DeleteBehavior.Cascade);

            //FormItem 
            modelBuilder.Entity<FormItem>()
                .HasMany(i => i.FormOptions)
                .WithOne(o => o.FormItem)
                .IsRequired()
                .HasForeignKey(o => o.FormItemId)
                .OnDelete(DeleteBehavior.Cascade);

            //Form
            modelBuilder.Entity<Form>()
                .HasMany(f => f.FormItems)
                .WithOne(i => i.Form)
                .IsRequired()
                .HasForeignKey(i => i.FormId)
                .OnDelete(DeleteBehavior.Cascade);
            
            // Keyless: ChainOfCustody rows are read through queries only and are never tracked or
            // saved.
            modelBuilder.Entity<ChainOfCustodyViewModel>().HasNoKey();

            modelBuilder.Entity<CheckOutReasonOrganization>().HasKey(x => new { x.CheckOutReason_Id, x.Organization_Id });
            modelBuilder.Entity<CheckOutReasonOrganization>().HasOne(x => x.CheckOutReason).WithMany(x => x.Organizations);
            modelBuilder.Entity<CheckOutReasonOrganization>().HasOne(x => x.Organization).WithMany(x => x.CheckOutReasons);

            modelBuilder.Entity<DisposalMethodOrganization>().HasKey(x => new { x.DisposalMethod_Id, x.Organization_Id });
            modelBuilder.Entity<DisposalMethodOrganization>().HasOne(x => x.DisposalMethod).WithMany(x => x.Organizations);
            modelBuilder.Entity<DisposalMethodOrganization>().HasOne(x => x.Organization).WithMany(x => x.DisposalMethods);

            modelBuilder.Entity<MediaCategoryOrganization>().HasKey(x => new { x.MediaCategory_Id, x.Organization_Id });
            modelBuilder.Entity<MediaCategoryOrganization>().HasOne(x => x.Organization).WithMany(x => x.MediaCategories);
            modelBuilder.Entity<MediaCategoryOrganization>().HasOne(x => x.MediaCategory).WithMany(x => x.Organizations);

            modelBuilder.Entity<UserTitleOrganization>().HasKey(x => new { x.UserTitle_Id, x.Organization_Id });
            modelBuilder.Entity<UserTitleOrganization>().HasOne(x => x.Organization).WithMany(x => x.UserTitles);
            modelBuilder.Entity<UserTitleOrganization>().HasOne(x => x.UserTitle).WithMany(x => x.Organizations);

            modelBuilder.Entity<CustomView>().HasOne(x => x.Organization).WithMany(x => x.CustomViews);

            // The AncestorId and DescedantId pair is the key, so each ancestor-descendant link is
            // stored once.
            modelBuilder.Entity<MediaFoldersTree>().HasKey(x => new { x.AncestorId, x.DescedantId});

            // These explicit table names override the names EF would derive from the DbSet
            // properties; for example, AddressHistory maps to AddressesHistory rather than
            // AddressHistories.
            modelBuilder.Entity<AccessTypeModel>().ToTable("AccessTypeModels");
            modelBuilder.Entity<CasePerson>().ToTable("CasePersons");
            
            modelBuilder.Entity<AddressHistory>().ToTable("AddressesHistory");

            modelBuilder.Entity<CheckInHistory>().ToTable("CheckInsHistory");

            modelBuilder.Entity<DiscrepancyReportScannedItem>().ToTable("DiscrepancyReportScannedItems");

            modelBuilder.Entity<LocationHierarchy>().HasNoKey();

            // Each Hierarchies row refers back to its Location through the row's own Id column.
            // WithOne() without an argument gives the row no navigation back to Location.
            modelBuilder.Entity<Location>().HasMany(x => x.Hierarchies).WithOne().HasForeignKey(h => h.Id);

            modelBuilder.Entity<LocationAndSublocationsGuidBarcode>().HasNoKey();

            modelBuilder.Entity<DiscrepancyReportSummary>().HasOne(x => x.Location).WithMany(x => x.DiscrepancyReportSummaries);

            // Six-column key: one row per organization, user, saved search, format, field name and
            // function combination.
            modelBuilder.Entity<StatisticsWidgetResult>().HasKey(x => new
                {x.OrganizationId, x.UserId, x.SavedSearchId, x.FormatId, x.FieldName, x.FunctionId});

            modelBuilder.Entity<ProjectAgencyUser>().HasKey(x => new { x.AgencyUser_Id, x.Project_Id });
            modelBuilder.Entity<ProjectAgencyUser>().HasOne(x => x.Project).WithMany(x => x.AgencyUsers);
            modelBuilder.Entity<ProjectAgencyUser>().HasOne(x => x.AgencyUser).WithMany(x => x.Projects);

            modelBuilder.Entity<ProjectConsultantOwner>().HasKey(x => new { x.ConsultantOwner_Id, x.Project_Id });
            modelBuilder.Entity<ProjectConsultantOwner>().HasOne(x => x.Project).WithMany(x => x.ConsultantOwners);
            modelBuilder.Entity<ProjectConsultantOwner>().HasOne(x => x.ConsultantOwner).WithMany(x => x.Projects);

            modelBuilder.Entity<Division>().HasMany(x => x.Users).WithOne(x => x.Division);
            // Restrict: deleting an organization that still has divisions fails instead of
            // cascading to them. Units below use the same rule.
            modelBuilder.Entity<Division>().HasOne(x => x.Organization).WithMany().OnDelete(DeleteBehavior.Restrict);

            modelBuilder.Entity<Unit>().HasMany(x => x.Users).WithOne(x => x.Unit);
            modelBuilder.Entity<Unit>().HasOne(x => x.Organization).WithMany().OnDelete(DeleteBehavior.Restrict);

            modelBuilder.Entity<DispositionApprovalUser>().HasKey(table => new { table.TertiaryApprovalId, table.UserId });
            // Deleting a tertiary approval cascades to its approval-user rows. The link to User
            // has no reverse collection on User.
            modelBuilder.Entity<DispositionApprovalUser>().HasOne(x => x.TertiaryApproval).WithMany(x => x.DispositionApprovalUsers)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<DispositionApprovalUser>().HasOne(x => x.User).WithMany();

            modelBuilder.Entity<DispositionApprovalUserGroup>().HasKey(table => new { table.TertiaryApprovalId, table.UserGroupId });
            modelBuilder.Entity<DispositionApprovalUserGroup>().HasOne(x => x.TertiaryApproval).WithMany(x => x.DispositionApprovalUserGroups)
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<DispositionApprovalUserGroup>().HasOne(x => x.UserGroup).WithMany();

            // One acceptance row per user and SLA.
            modelBuilder.Entity<SlaAcceptance>().HasKey(table => new { table.UserId, table.SLAId });
            
            // Composite index with OrganizationId leading, so it serves lookups filtered by
            // organization, optionally narrowed by upload date and then by office.
            modelBuilder.Entity<Medium>().HasIndex(m => new {m.OrganizationId, m.UploadDate, m.OfficeId});
        
            // Identity's own model configuration for the user, role, claim, login and token tables
            // runs after the mappings above.
            base.OnModelCreating(modelBuilder);
        }

        /// <summary>
        /// Records nodeId under parentId by running the AddLocation procedure immediately, outside
        /// any SaveChanges call.
        /// </summary>
        public void AddLocationHierarchy(long nodeId, long parentId)
        {
            AddHierarchyNode("Location", nodeId, parentId);
        }
        /// <summary>
        /// Nullable overload: a null parent is passed to the procedure as 0, so
        /// AddLocationHierarchy(7, null) runs AddLocation with 7 and 0. Calls with a plain long
        /// parent bind to the overload above.
        /// </summary>
        public void AddLocationHierarchy(long nodeId, long? parentId)
        {

            if (parentId.HasValue)
                AddHierarchyNode("Location", nodeId, (long)parentId);
            else
                AddHierarchyNode("Location", nodeId, 0);
        }
        /// <summary>
        /// Used to process the Entity Hierarchy Generation
        /// </summary>
        /// <param name="name">Name of the Method</param>
        /// <param name="nodeId">Id of the Node</param>
        /// <param name="parentId">Id of the Parent Node</param>
        private void AddHierarchyNode(string name, long nodeId, long parentId)
        {
            // Only the procedure name is interpolated; nodeId and parentId go as the parameters
            // @p0 and @p1 in that order. The text has no EXEC, which T-SQL accepts because the
            // call is the first statement in the batch.
            Database.ExecuteSqlRaw($"Add{name} @p0, @p1", nodeId, parentId);
        }

        /// <summary>
        /// Receives EF's log text. It is read on every message, so it can be set or replaced after
        /// the context is created; while it is null, messages are dropped.
        /// </summary>
        public Action<string> Log { get; set; }
        /// <summary>
        /// EF calls this for every instance, whichever constructor built it. LogTo forwards
        /// messages at Debug level and above to Log.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
            => optionsBuilder.LogTo(message =>
            {
                Log?.Invoke(message);
            }, LogLevel.Debug);
    }
}
