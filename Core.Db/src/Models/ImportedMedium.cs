/*
 * Records an imported medium: its medium id, the optional earlier id, the import time and an
 * optional owning organization.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

public class ImportedMedium
{
    [Key]
    public long Id { get; set; }

    public long MediumId { get; set; }
    public long? OldMediumId { get; set; }
    public DateTimeOffset ImportTime { get; set; }

    public long? OrganizationId { get; set; }

    [ForeignKey("OrganizationId")]
    public Organization Organization { get; set; }
}
