/*
 * Records when a user accepted an SLA. UserId and SLAId are both marked as keys, so one row pairs
 * one user with one SLA.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class SlaAcceptance
    {
        [Key]
        public long UserId { get; set; }
        [Key]
        public long SLAId { get; set; }
        [ForeignKey(nameof(SLAId))]
        public virtual SLA SLA { get; set; }
        [ForeignKey(nameof(UserId))]
        public virtual User User { get; set; }
        public DateTimeOffset Date { get; set; }
    }
}
