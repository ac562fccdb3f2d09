/*
 * Records one item inside a random audit: its case, description, location, status and barcode. It
 * also tracks whether the item was scanned and keeps a set of checklist flags about how and where
 * it was found. Each row belongs to one RandomAudit through RandomAuditId, and may carry extra
 * barcodes and an optional category.
 */
using Core.Db.Helpers;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{

    public class RandomAuditItem
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        public string CaseNumber { get; set; }

        [TrackerMaxLength]
        public string Description { get; set; }
        public long ItemId { get; set; }
        
        [TrackerMaxLength]
        public string StorageLocation { get; set; }

        [TrackerMaxLength]
        public string Status { get; set; }

        public Guid Barcode { get; set; }

        public long RandomAuditId { get; set; }
        /// <summary>
        /// JsonIgnore keeps the parent audit out of each item's JSON, while RandomAuditId is still
        /// serialised.
        /// </summary>
        [ForeignKey(nameof(RandomAuditId))]
        [JsonIgnore]
        public RandomAudit RandomAudit { get; set; }

        public ICollection<RandomAuditItemExtraBarcode> ExtraBarcodes { get; set; }

        public bool Scanned { get; set; }

        public string Note { get; set; }

        // Sequence column for organization and case inside custom audit
        public long SeqOrgId { get; set; }
        public string SeqCaseId { get; set; }

        /// <summary>
        /// Like Scanned, these flags are false on a new row until set.
        /// </summary>
        public bool FoundInAlottedTime { get; set; }

        public bool FoundInProperLocation { get; set; }

        public bool ConfirmedNotInLocation { get; set; }

        public bool EligibleForDisposal { get; set; }

        public bool LabeledToStandard { get; set; }

        public bool Fixed { get; set; }
        public string CaseOfficer { get; set; }


        public long? CategoryId { get; set; }  // For saving custom audits

        [ForeignKey(nameof(CategoryId))]
        public Category Category { get; set; }
    }
}
