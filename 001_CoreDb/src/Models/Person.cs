using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    /// <summary>
    /// Person row with database-generated keys, as Office does for OfficeBase.
    /// </summary>
    public class Person : PersonBase
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public override long Id { get; set; }

        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public override Guid Guid { get; set; }
    }
}
