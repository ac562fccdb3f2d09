/*
 * Concrete organization entity: it overrides OrganizationBase's Id and Guid as identity columns,
 * and adds auto-disposition and return-date notification settings, three optional custom views,
 * the Ec settings, date-format rules, media access expiry, time zone, and split and approval
 * configuration collections. Other models use it as the foreign-key target wherever an
 * organization is referenced.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System;
using System.Collections.Generic;
using Core.Db.Helpers;

namespace Core.Db.Models
{
    public class Organization : OrganizationBase, IEntity
    {
        /// <summary>
        /// Sql Database Generated Id
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public override long Id { get; set; }

        /// <summary>
        /// Sql Database Generated Id replacement for External services
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public override Guid Guid { get; set; }
        /// <summary>
        /// When true, this organization takes part in auto disposition; the per-office reviewer
        /// choice lives in Office's GeneralTaskFrom fields.
        /// </summary>
        public bool IsAutoDispositionOn { get; set; }

       
        public bool IsExpectedReturnDateNotificationsEnabled { get; set; }
        /// <summary>
        /// The day count is nullable and stored apart from the on/off flag, so a count can exist
        /// while notifications are off.
        /// </summary>
        public int? ExpectedReturnDateNotificationsDays { get; set; }

        public virtual PersonViewConfiguration PersonViewConfiguration { get; set; }
        public virtual TasksSettingsConfiguration TasksSettingsConfiguration { get; set; }

        public bool ItemBelongsToShowsAllPeople {get; set;}
        /// <summary>
        /// Each custom view below has its own nullable id and navigation, so an organization may
        /// set any, all or none of the item, case and people views.
        /// </summary>
        public long? CustomItemsViewId { get; set; }

        [ForeignKey("CustomItemsViewId")]
        public CustomView CustomItemsView { get; set; }

        public long? CustomCasesViewId { get; set; }

        [ForeignKey("CustomCasesViewId")]
        public CustomView CustomCasesView { get; set; }

        public long? CustomPeopleViewId { get; set; }

        [ForeignKey("CustomPeopleViewId")]
        public CustomView CustomPeopleView { get; set; }

        public bool IsLocationScanOn { get; set; }
        public bool AddUserSupervisor { get; set; }

        public bool? EulaOverride { get; set; }

        [Required]
        public OrganizationTypeEnum OrganizationType { get; set; }

        public ICollection<CustomView> CustomViews { get; set; }

        public ICollection<MediaAllowedType> MediaAllowedTypes { get; set; }

        public bool EcEnabled { get; set; }
        public string? EcPartnerId { get; set; }
        public string? EcClientId { get; set; }
        public string? EcSecret { get; set; }
        public bool EcUseAlternateWorkflow { get; set; }

        /// <summary>
        /// Office carries the same four format fields; DateTimeOverwriteOffices exists only at this
        /// level.
        /// </summary>
        public string? DateFormat { get; set; }
        public string? DateTimeFormat { get; set; }
        public bool UseDateFormatOnly { get; set; }
        public bool DateTimeOverwriteUsers { get; set; }
        public bool DateTimeOverwriteOffices { get; set; }
        public int MediaAccessExpirationPeriod { get; set; }
        public MediaPrefix? MediaAccessExpirationType { get; set; }

        /// <summary>
        /// Six characters is exactly the length of an offset written like "+05:30".
        /// </summary>
        [StringLength(6)]
        public string? UtcOffset { get; set; }

        /// <summary>
        /// Sized for IANA zone names such as "America/New_York".
        /// </summary>
        [StringLength(100)]
        public string? IANAZone { get; set; }
        public ICollection<SplitConfig> SplitConfigs { get; set; }
        public ICollection<RequiredSecondaryApproval> RequiredSecondaryApprovals { get; set; }
        public ICollection<RequiredTertiaryApproval> RequiredTertiaryApprovals { get; set; }
    }
}
