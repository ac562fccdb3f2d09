/*
 * Entity tying one check-in, through CheckinId, to a stored query string, with a status enum and
 * status text; Id is a database-generated identity.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models.TransactionByQuery;

public class CheckinQuery
{
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public virtual long Id { get; set; }
    
    public string Query { get; set; }
    
    public long CheckinId { get; set; }
    [ForeignKey("CheckinId")]
    public CheckIn CheckIn { get; set; }
    
    public TransactionByQueryStatusEnum Status { get; set; }
    public string StatusText { get; set; }
}
