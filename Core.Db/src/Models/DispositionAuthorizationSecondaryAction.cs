/*
 * Named secondary action with an Active flag. It belongs to exactly one
 * DispositionAuthorizationAction through a non-nullable foreign key, so each secondary action has
 * a parent action.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class DispositionAuthorizationSecondaryAction
    {
        [Key]
        public long Id { get; set; }
        [Required(ErrorMessage = "Name is required.")]
        public string Name { get; set; }
        [Required(ErrorMessage = "Active is required")]
        public bool Active { get; set; }
        public long DispositionAuthorizationActionId { get; set; }
        [ForeignKey("DispositionAuthorizationActionId")]
        public DispositionAuthorizationAction DispositionAuthorizationAction { get; set; }
    }
}
