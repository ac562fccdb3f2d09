/*
 * Named disposition authorization action with an Active flag; validation requires the name.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class DispositionAuthorizationAction
    {
        [Key]
        public long Id { get; set; }
        [Required(ErrorMessage = "Name is required.")]
        public string Name { get; set; }
        [Required(ErrorMessage = "Active is required")]
        public bool Active { get; set; }
    }
}
