/*
 * Entity pairing a name with an id; DatabaseGeneratedOption.None means the code supplies each Id,
 * not the database.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class ModelTypeModel
    {

        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long Id { get; set; }
        
        public string Name { get; set; }
    }
}
