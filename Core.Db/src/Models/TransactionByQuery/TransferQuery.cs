/*
 * Entity recording a query string against one transfer through TransferId, with a status value and
 * its text; the database generates Id as an identity value.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models.TransactionByQuery;

public class TransferQuery
{
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public virtual long Id { get; set; }
    
    public string Query { get; set; }
    
    public long TransferId { get; set; }
    [ForeignKey("TransferId")]
    public Transfer Transfer { get; set; }
    
    public TransactionByQueryStatusEnum Status { get; set; }
    public string StatusText { get; set; }
}
