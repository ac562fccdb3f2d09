/*
 * Stores a query string tied to one CheckOut through CheckoutId, with an enum Status and free-text
 * StatusText; the database generates Id on insert.
 */
using System;
using Core.Db.Models.TransactionByQuery;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class CheckoutQuery
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public virtual long Id { get; set; }

        public String Query { get; set; }

        public long CheckoutId { get; set; }
        [ForeignKey("CheckoutId")]
        public CheckOut CheckOut { get; set; }
        
        public TransactionByQueryStatusEnum Status { get; set; }

        public string StatusText { get; set; }
    }
}
