/*
 * Entity holding a query string for one disposal, linked through DisposalId, with a
 * TransactionByQueryStatusEnum status and free-text StatusText; the database assigns Id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models.TransactionByQuery;

public class DisposalQuery
{
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public virtual long Id { get; set; }
    
    public string Query { get; set; }
    
    public long DisposalId { get; set; }
    [ForeignKey("DisposalId")]
    public Disposal Disposal { get; set; }
    
    public TransactionByQueryStatusEnum Status { get; set; }
    public string StatusText { get; set; }
}
