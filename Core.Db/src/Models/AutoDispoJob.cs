/*
 * Stores one job row for an organization: an enum Status and AutoDispoJobType, a CloseCases flag,
 * a Count and the linked AutoDispoJobResults rows. The database generates Id on insert; UserId,
 * Active and CloseDate may be null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class AutoDispoJob
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        public long OrganizationId { get; set; }
        public DateTimeOffset DateCreated { get; set; }
        public AutoDispoJobStatuses Status { get; set; }
        public bool CloseCases { get; set; }
        public int Count { get; set; }
        public long? UserId { get; set; }
        public bool? Active { get; set; }
        public DateTime? CloseDate { get; set; }
        public AutoDispoJobType AutoDispoJobType { get; set; }
        public ICollection<AutoDispoJobResult> AutoDispoJobResults { get; set; }
    }
}
