/*
 * Abstract shape shared by organization records: keys, per-organization counters, licensing and
 * session numbers, feature switches, and the lookup join collections each organization owns. Id
 * and Guid are virtual and marked not database-generated here, so each subclass decides;
 * Organization overrides both as identity columns. NextItemId is the only counter carrying an
 * optimistic-concurrency check.
 */
using Core.Db.Models.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public abstract class OrganizationBase
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public virtual long Id { get; set; }

        /// <summary>
        /// Sql Database Generated Id replacement for External services
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public virtual Guid Guid { get; set; }

        /// <summary>
        /// EF puts the value read into the UPDATE's WHERE clause, so if another save changed it
        /// first, no row matches and SaveChanges throws DbUpdateConcurrencyException; for example,
        /// two saves that both read 41 and write 42 cannot both succeed.
        /// </summary>
        [ConcurrencyCheck]
        public long NextItemId { get; set; }
        /// <summary>
        /// Unlike NextItemId, this counter carries no concurrency token.
        /// </summary>
        public long NextOrgItemHistoryId { get; set; }

        [Required(ErrorMessage = "Name is required")]
        public virtual string Name { get; set; }

        /// <summary>
        /// Enforced by data-annotation validation, not by the column: 0 passes and -1 fails.
        /// </summary>
        [Range(0, Int32.MaxValue, ErrorMessage = "Cals can not be less then 0")]
        public int Cals { get; set; }

        public string? License { get; set; }
        public long? PhotoId { get; set; }

        [Required(ErrorMessage = "Active is required")]
        public bool Active { get; set; }

        [Required]
        public OrganizationTypeEnum OrganizationType { get; set; }
        public bool Private { get; set; }

        /// <summary>
        /// A newly constructed organization starts with this on; a row read from the database gets
        /// its stored value instead.
        /// </summary>
        public bool IsNewDeviceNotificationOn { get; set; } = true;
        public int Idle { get; set; }
        public int Timeout { get; set; }

        public int NextCaseNumber { get; set; }
        /// <summary>
        /// One organization-wide case-number configuration, with per-office configurations in the
        /// collection beside it.
        /// </summary>
        public virtual CaseNumberConfiguration CaseNumberConfiguration { get; set; }
        public virtual ICollection<CaseNumberOfficeConfiguration> CaseNumberOfficeConfigurations { get; set; }

        public bool IsAutoIncrementCaseNumberOn { get; set; }
        public ICollection<Office> Offices { get; set; }

        public bool UseContainers { get; set; }
        public bool UseContainerAutoNumbering { get; set; }
        public long NextContainerNumber { get; set; }

        public bool UseCaseLevelPermissions { get; set; }
        public bool IsGoogleAuthenticatorOn { get; set; }
        public bool IsOrganizationItemSharingOn { get; set; }
        public long? ActiveDirectoryConfigId { get; set; }

        /// <summary>
        /// Optional; when ActiveDirectoryConfigId is null, the organization has no Active Directory
        /// configuration.
        /// </summary>
        [ForeignKey("ActiveDirectoryConfigId")]
        public ActiveDirectoryConfig? ActiveDirectoryConfig { get; set; }
        
        public ICollection<CategoryOrganization> ItemCategories { get; set; }
        public ICollection<CustodyReasonOrganization> CustodyReasons { get; set; }
        public ICollection<NoteCategoryOrganization> NoteCategories { get; set; }
        /// <summary>
        /// Each entry is an OffenseTypeOrganization row whose Organization reference is ignored in
        /// JSON, so serializing an organization with its offense types does not loop.
        /// </summary>
        public ICollection<OffenseTypeOrganization> OffenseTypes { get; set; }

        [JsonIgnore]
        public virtual ICollection<PersonTypeOrganization> PersonTypes { get; set; }

        public virtual ICollection<CheckOutReasonOrganization>  CheckOutReasons { get; set; }
        public virtual ICollection<DisposalMethodOrganization> DisposalMethods { get; set; }
        public ICollection<MediaCategoryOrganization> MediaCategories { get; set; }
        public ICollection<UserTitleOrganization> UserTitles { get; set; }
        public ICollection<TaskType> TaskTypes { get; set; }
        public ICollection<TaskSubType> TaskSubTypes { get; set; }
        public ICollection<TaskAction> TaskActions { get; set; }
        public ICollection<TaskTemplate> TaskTemplates { get; set; }
        [JsonIgnore]
        public ICollection<User> Users { get; set; }

        public long? SignatureConfigurationId { get; set; }
        [ForeignKey("SignatureConfigurationId")]
        public SignatureConfiguration? SignatureConfiguration { get; set; }
        /// <summary>
        /// No key property is declared here; the link is OrgSamlSettings.ID, which equals this
        /// organization's Id.
        /// </summary>
        public OrgSamlSettings? SamlSettings { get; set; }
        public bool IsItemAddWithCheckedOutStatusOn { get; set; }
        public bool IsIntelligentLabelEnabled { get; set; }

        public long? IntelligentLabelDefaultReportId { get; set; }
        /// <summary>
        /// Not stored; only the report id above is saved, so this name holds a value only if code
        /// sets it after loading.
        /// </summary>
        [NotMapped]
        public string? IntelligentLabelReportName { get; set; }

        public long? IntelligentLabelForContainerReportId { get; set; }
        /// <summary>
        /// Also not stored; it pairs with IntelligentLabelForContainerReportId the same way.
        /// </summary>
        [NotMapped]
        public string? IntelligentLabelReportNameForContainer { get; set; }

        public bool IsDivisionsAndUnitsEnabled { get; set; }
        public bool UseAzureFunction { get; set; }
        public string? AzureContainerName { get; set; }
    }
}
