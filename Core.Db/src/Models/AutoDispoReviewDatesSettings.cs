/*
 * Entity row holding the review-date settings of one AutoDispoJob: the UpdateReviewDateType to
 * apply, ordering flags, notes and a FromDate to ToDate range.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class AutoDispoReviewDatesSettings
    {
        [Key]
        public long Id { get; set; }

        public long AutoDispoJobId { get; set; }

        /// <summary>
        /// Binds this navigation to AutoDispoJobId, so the two must name the same job.
        /// </summary>
        [ForeignKey("AutoDispoJobId")]
        public AutoDispoJob AutoDispoJob { get; set; }

        public UpdateReviewDateType DateType { get; set; }

        public bool IsOrdered { get; set; }

        public bool IsAscending { get; set; }

        public string Notes { get; set; }

        public DateTime FromDate { get; set; }

        public DateTime ToDate { get; set; }
    }
}
