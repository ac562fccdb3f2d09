/*
 * Row pairing an Id with a Case_Id and an optional UTC creation time.
 */
using System;

namespace Core.Db.Models
{
    public class CaseId
    {
        public long Id { get; set; }
        public long Case_Id { get; set; }
        public DateTime? CreatedDateUtc { get; set; }
    }
}
