/*
 * Defines a report for one organisation and model type. It keeps its selected sections as a single
 * string, along with a barcode, a template flag, category links, a count of related entities, and
 * settings for printing page numbers and the date.
 */
using Core.Db.Helpers;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class Report
    {
        [Key]
        public long Id { get; set; }

        /// <summary>
        /// The error message is shown when Name is missing.
        /// </summary>
        [Required(ErrorMessage = "Name of the report")]
        public string Name { get; set; }

        public long ModelTypeId { get; set; }

        [ForeignKey(nameof(ModelTypeId))]
        public ModelTypeModel ModelType { get; set; }
        
        public long OrganizationId { get; set; }
        [ForeignKey(nameof(OrganizationId))]
        public Organization Organization { get; set; }

        // This will contain data of selected boxes
        public string Sections { get; set; }

        public Guid Barcode { get; set; }

        public bool IsTemplate { get; set; }

        /// <summary>
        /// Join rows that link this report to categories.
        /// </summary>
        public ICollection<CategoryReport> ReportCategories { get; set; }

        // Track how many related entities the report will produce.
        public int RelatedEntities { get; set; }

        /// <summary>
        /// Both print settings use the same ReportPageSettingsEnum.
        /// </summary>
        public ReportPageSettingsEnum PrintPageNumber { get; set; }

        public ReportPageSettingsEnum PrintCurrentDate { get; set; }
    }
}
