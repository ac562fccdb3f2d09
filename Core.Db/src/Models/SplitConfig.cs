/*
 * Stores a form field name for one form in one organisation. The Form and Organization navigations
 * are left out of Newtonsoft JSON output, while their ids remain.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations.Schema;
using Core.Db.Helpers;
namespace Core.Db.Models
{
    public class SplitConfig
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        public long FormId { get; set; }
        public string FormFieldName { get; set; }
        public long OrganizationId { get; set; }
        [ForeignKey(nameof(FormId)), JsonIgnore]
        public Form Form { get; set; }
        [ForeignKey(nameof(OrganizationId)), JsonIgnore]
        public Organization Organization { get; set; }
    }
}
