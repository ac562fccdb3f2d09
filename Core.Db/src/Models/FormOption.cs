/*
 * One selectable option of a form item, holding a stored value, the text shown and a read-only
 * flag.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using Toolbelt.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

public class FormOption
{
    [Key]
    public long Id { get; set; }

    /// <summary>
    /// Forms a unique index with Value, so each item's option values must be distinct.
    /// </summary>
    [Index("IX_FormOptionUnique", 1, IsUnique = true)]
    public long FormItemId { get; set; }

    [ForeignKey("FormItemId")]
    [JsonIgnore]
    public FormItem FormItem { get; set; }

    [MaxLength(255)]
    [Index("IX_FormOptionUnique", 2, IsUnique = true)]
    public string Value { get; set; }

    public string Text { get; set; }
    public bool IsReadOnly { get; set; }
}
