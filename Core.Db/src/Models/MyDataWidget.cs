/*
 * Entity for a widget: its definition stored as a string, a description, and Active and OrgAdmin
 * flags.
 */
using System.ComponentModel.DataAnnotations;

namespace Core.Db.Models
{
    public class MyDataWidget
    {
        // Primary key
        [Key]
        public long Id { get; set; }
        public string WidgetDefinition { get; set; }
        public string Description { get; set; }
        public bool Active { get; set; }
        public bool OrgAdmin { get; set; }

    }
}
