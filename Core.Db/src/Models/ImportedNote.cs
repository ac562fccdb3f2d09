/*
 * Records an imported note: its entity id, the optional earlier note id, the import time and an
 * optional owning organization.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Core.Db.Models;

public class ImportedNote
{
    [Key]
    public long Id { get; set; }

    public long EntityId { get; set; }
    public long? OldNoteId { get; set; }
    public DateTimeOffset ImportTime { get; set; }

    public long? OrganizationId { get; set; }

    [ForeignKey("OrganizationId")]
    public Organization Organization { get; set; }
}
