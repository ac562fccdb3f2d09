/*
 * Stores one aggregate result for a user's saved search within an organisation, along with the
 * time it was run. Each result is identified by format, form, field name and aggregate function.
 */
using Core.Db.Helpers;
using Core.Db.Models;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class StatisticsWidgetResult
    {
        /// <summary>
        /// Id number used only for pagination
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        /// <summary>
        /// The seven key columns, ordered 0 to 6, form a composite key, giving one row per
        /// organisation, user, saved search, format, form, field and function. Id is an identity
        /// value but is not part of that key.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public long OrganizationId { get; set; }
        [Key]
        [Column(Order = 1)]
        public long UserId { get; set; }
        [Key]
        [Column(Order = 2)]
        public long SavedSearchId { get; set; }
        [Key]
        [Column(Order = 3)]
        public int FormatId { get; set; }
        [Key]
        [Column(Order = 4)]
        public int FormId { get; set; }
        [Key]
        [Column(Order = 5)]
        public string FieldName { get; set; }
        [Key]
        [Column(Order = 6)]
        public StatisticsAggregateFunctionsEnum FunctionId { get; set; }

        /// <summary>
        /// Kept as a UTC DateTime rather than a DateTimeOffset.
        /// </summary>
        public DateTime RunDateUtc { get; set; }

        public long Result { get; set; }

        [ForeignKey(nameof(UserId))]
        public User User { get; set; }
        [ForeignKey(nameof(SavedSearchId))]
        public SavedSearch SavedSearch { get; set; }
        [ForeignKey(nameof(OrganizationId))]
        public Organization Organization { get; set; }
    }
}
