/*
 * Named status entry with an Active flag; only Name carries a validation attribute.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class DispositionAuthorizationStatus
    {
        public long Id { get; set; }
        [Required(ErrorMessage = "Name is required")]
        public string Name { get; set; }
        public bool Active { get; set; }
    }
}
