/*
 * Database row that joins a location, an office and a group through three foreign keys, each with
 * its own navigation property.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

public class LocationOfficePermission
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public long Id { get; set; }

    public long LocationId { get; set; }

    /// <summary>
    /// This navigation is named Entity, but the attribute binds it to LocationId, so it loads the
    /// Location.
    /// </summary>
    [ForeignKey("LocationId")]
    public Location? Entity { get; set; }

    public long OfficeId { get; set; }

    [ForeignKey("OfficeId")]
    public Office? Office { get; set; }

    public long GroupId { get; set; }

    [ForeignKey("GroupId")]
    public Group? Group { get; set; }
}
