/*
 * Records an imported case: its new case id, the optional earlier id, the import time and an
 * optional owning organization.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

public class ImportedCase
{
    [Key]
    public long Id { get; set; }

    public long NewCaseMongoId { get; set; }
    public long? OldCaseId { get; set; }
    public DateTimeOffset ImportTime { get; set; }

    public long? OrganizationId { get; set; }

    [ForeignKey("OrganizationId")]
    public Organization Organization { get; set; }
}
