/*
 * Records an imported item: its new item id, the optional earlier id, the import time and an
 * optional owning organization.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

public class ImportedItem
{
    [Key]
    public long Id { get; set; }

    public long NewItemMongoId { get; set; }
    public long? OldItemId { get; set; }
    public DateTimeOffset ImportTime { get; set; }

    public long? OrganizationId { get; set; }

    [ForeignKey("OrganizationId")]
    public Organization Organization { get; set; }
}
