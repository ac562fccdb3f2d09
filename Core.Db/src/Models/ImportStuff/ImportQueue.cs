/*
 * Tracks one import job: source file, target entity type, requesting user, chosen office and
 * organization, status with message, start time and time-zone settings, plus field and
 * imported-user collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models.ImportStuff
{
    public class ImportQueue
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public string? FileName { get; set; }

        public EntityType EntityType { get; set; }

        public bool SendEmailToUser { get; set; } = false;

        public long UserId { get; set; }

        public long SelectedOfficeId { get; set; }

        public long SelectedOrganizationId { get; set; }

        public ImportStatus ImportStatus { get; set; }

        public string? Message { get; set; }

        public DateTimeOffset StartTime { get; set; }

        public string? UtcOffset { get; set; }

        public string? IANAZone { get; set; }

        public bool UseUserDateTimeFormat { get; set; }

        public string? Notes { get; set; }

        /// <summary>
        /// Two collections here point at DictionaryItem, so InverseProperty names which
        /// DictionaryItem navigation pairs with each one; without it EF cannot tell the two
        /// relationships apart.
        /// </summary>
        [InverseProperty(nameof(DictionaryItem.StandardFields))]
        public virtual ICollection<DictionaryItem> StandardFields { get; set; } = new List<DictionaryItem>();

        /// <summary>
        /// Collections start as empty lists on construction, so callers can add to them without a
        /// null check.
        /// </summary>
        public virtual ICollection<ImportFormField> FormFields { get; set; } = new List<ImportFormField>();

        public virtual ICollection<ImportedUser> ImportedUsers { get; set; } = new List<ImportedUser>();

        [InverseProperty(nameof(DictionaryItem.StandardFieldsCustomMap))]
        public virtual ICollection<DictionaryItem> StandardFieldsCustomMap { get; set; } = new List<DictionaryItem>();

        /// <summary>
        /// A plain key value; no FlatImport navigation is declared here.
        /// </summary>
        public long FlatImportId { get; set; }
    }
}
