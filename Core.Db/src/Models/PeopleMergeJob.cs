/*
 * Tracks a job that merges several source people into one destination person. It records who
 * started the job, for which organization, office and optional language template, plus progress
 * counts, completion time, a status string and time zone. The source ids live in one
 * comma-separated column and are exposed as a list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Core.Db.Models
{
    public class PeopleMergeJob
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        public long UserId { get; set; }
        [ForeignKey("UserId")]
        public User User { get; set; }
        public long OrganizationId { get; set; }
        [ForeignKey("OrganizationId")]
        public Organization Organization { get; set; }
        public long OfficeId { get; set; }
        [ForeignKey("OfficeId")]
        public Office Office { get; set; }
        public long? LanguageTemplateId { get; set; }
        [ForeignKey("LanguageTemplateId")]
        public LanguageTemplate? LanguageTemplate { get; set; }
        public long DestinationPersonId { get; set; }
        /// <summary>
        /// This is the stored column; SourcePersonIds reads and writes it.
        /// </summary>
        public string SourcePersonIdsCsv { get; set; }
        [NotMapped]
        public List<long> SourcePersonIds
        {
            // Splits on commas, drops empty pieces and trims, so "12, 15,,20" gives [12, 15, 20];
            // a non-numeric piece makes long.Parse throw, and a null column throws as well. Each
            // read builds a new list, so calling Add on it changes nothing stored; assign a whole
            // list instead.
            get => SourcePersonIdsCsv
                .Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(x => long.Parse(x.Trim()))
                .ToList();
            // Joins with bare commas, so [12, 15] is stored as "12,15".
            set => SourcePersonIdsCsv = string.Join(',', value);
        }
        public DateTimeOffset StartDate { get; set; }
        public DateTimeOffset? CompleteDateTime { get; set; }
        public long TotalRecords { get; set; }
        public long MergedRecords { get; set; }
        public bool Complete { get; set; }
        public string Status { get; set; }
        public long? TimeZoneOffset { get; set; }
        public string? IANAZone { get; set; }
    }
}
