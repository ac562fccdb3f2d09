/*
 * Stores a named record keyed by a long Id, with no links to other tables.
 */
using Core.Db.Helpers;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class DataVisibilityModel
    {
        [Key]
        public long Id { get; set; }

        public string Name { get; set; }
    }
}
