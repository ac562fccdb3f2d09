/*
 * Row that links a user, an office and a language template, each through a foreign key and a
 * navigation.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Toolbelt.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

public class UserOfficeSettings
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public long Id { get; set; }

    /// <summary>
    /// The three Index attributes share one name and form a single unique composite index, ordered
    /// office, user, template. Only the full triple must be unique, so one user and office can hold
    /// several templates.
    /// </summary>
    [Index("IX_OfficeLanguageUser", 1, IsUnique = true)]
    public long OfficeId { get; set; }

    [ForeignKey("OfficeId")]
    public Office? Office { get; set; }

    [Index("IX_OfficeLanguageUser", 2, IsUnique = true)]
    public long UserId { get; set; }

    [ForeignKey("UserId")]
    public User? User { get; set; }

    [Index("IX_OfficeLanguageUser", 3, IsUnique = true)]
    public long LanguageTemplateId { get; set; }

    [ForeignKey("LanguageTemplateId")]
    public LanguageTemplate? LanguageTemplate { get; set; }
}
