/*
 * Stores one versioned SLA text with its creation time and the user acceptances recorded against
 * it.
 */
using Core.Db.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class SLA
    {
        [Key]
        public long Id { get; set; }

        public string Version { get; set; }

        public DateTimeOffset Created { get; set; }

        public string SlaText { get; set; }

        public virtual ICollection<SlaAcceptance> SlaAcceptances { get; set; }
    }
}
