using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System;
using Core.Db.Helpers;

namespace Core.Db.Models
{
    /// <summary>
    /// Office row with database-generated keys. The base class declares Id and Guid with generation
    /// off, and these overrides switch both to identity.
    /// </summary>
    public class Office : OfficeBase
    {
        /// <summary>
        /// Sql Database Generated Id
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public override long Id { get; set; }

        /// <summary>
        /// Sql Database Generated Id replacement for External services
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public override Guid Guid { get; set; }

        /// <summary>
        /// Filled by the database when the row is written. Entity Framework reads it back and does
        /// not send a value on insert.
        /// </summary>
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTimeOffset CreateDateTime { get; set; }
        public DateTimeOffset? UpdatedDateTime { get; set; }
        public bool? IsDeleted { get; set; }

        /// <summary>
        /// Not mapped to a column. It stays zero unless a query fills it in.
        /// </summary>
        [NotMapped]
        public int UserCount { get; set; }
        public long? GeneralTaskFromUserId { get; set; }
        [ForeignKey("GeneralTaskFromUserId")]
        public User? GeneralTaskFromUser { get; set; }
        /// <summary>
        /// Has no navigation or foreign key attribute, so Entity Framework does not constrain this
        /// value.
        /// </summary>
        public long? GeneralTaskFromUserGroupId { get; set; }
        public bool IsDefaultTaskFrom { get; set; }
        public string? DateFormat { get; set; }
        public string? DateTimeFormat { get; set; }
        public bool UseDateFormatOnly { get; set; }
        public bool DateTimeOverwriteUsers { get; set; }
        /// <summary>
        /// The office that barcode scans made here are matched against: the office itself.
        /// </summary>
        public long BarcodeEndpoint => Id;
    }
}
