/*
 * Join row tying one offense type to one form within one organization; the three ids are the
 * stored keys, and each nullable navigation property resolves one of them.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

public class OffenseTypeForm
{
    public long Id { get; set; }
    public long OffenseTypeId { get; set; }
    public long FormId { get; set; }
    public long OrganizationId { get; set; }

    [ForeignKey("OffenseTypeId")]
    public OffenseType? OffenseType { get; set; }
    [ForeignKey("FormId")]
    public Form? Form { get; set; }
    [ForeignKey("OrganizationId")]
    public Organization? Organization { get; set; }
}
