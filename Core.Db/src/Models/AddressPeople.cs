/*
 * Models postal addresses for Entity Framework and System.Text.Json. Address holds the fields and
 * formatting helpers; AddressPeople makes Id an identity column and adds timestamps, while
 * AddressHistory keeps Id as a plain value, uses HistoryId as its identity and links a HistoryUser
 * to each history row.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Core.Db.Helpers;
using System.Text.Json;
using System.Text.Json.Serialization;
using Core.Db.JsonConverters;

namespace Core.Db.Models
{
    public class AddressPeople : AddressPeopleBase
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public override long Id { get; set; }

        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTimeOffset CreateDateTime { get; set; }
        public DateTimeOffset? UpdatedDateTime { get; set; }
        public bool? IsDeleted { get; set; }
    }

    public class AddressHistory : AddressPeopleBase
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long HistoryId { get; set; }

        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTime TimeStamp { get; set; }


        public long HistoryUserId { get; set; }
        [ForeignKey("HistoryUserId")]
        [JsonIgnore]
        public User HistoryUser { get; set; }
        public bool? IsDeleted { get; set; }
    }

    public class AddressPeopleBase : Address
    {
    }

    public class Address
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public virtual long Id { get; set; }
        public long EntityId { get; set; }

        public string Line1 { get; set; }

        public string Line2 { get; set; }

        public string City { get; set; }

        public string Zip { get; set; }

        public DateTimeOffset Date { get; set; }

        /// <summary>
        /// StringToNullableLongConverter handles this id when System.Text.Json reads or writes it,
        /// as it does for CountryId and AddressTypeId.
        /// </summary>
        [JsonConverter(typeof(StringToNullableLongConverter))]
        public long? StateId { get; set; }
        [ForeignKey("StateId")]
        public State State { get; set; }

        [JsonConverter(typeof(StringToNullableLongConverter))]
        public long? CountryId { get; set; }
        [ForeignKey("CountryId")]
        public Country Country { get; set; }

        [JsonConverter(typeof(StringToNullableLongConverter))]
        public long? AddressTypeId { get; set; }
        [ForeignKey("AddressTypeId")]
        public AddressType AddressType { get; set; }

        public bool IsDefaultAddress { get; set; }
        
        /// <summary>
        /// Joins Line1, Line2, City and the state name, each followed by ", " when present, then
        /// Zip as is. State counts only when the State navigation is loaded, not from StateId
        /// alone. Example: Line1 "1 Main St", Line2 null, City "Springfield", State null, Zip
        /// "12345" gives "1 Main St, Springfield, 12345"; with Zip empty the result ends in ", ".
        /// </summary>
        public string FormattedString()
        {
            return $"{CheckEmptyValue(Line1)}{CheckEmptyValue(Line2)}{CheckEmptyValue(City)}{(State == null ? "" : CheckEmptyValue(State.Name))}{Zip}";
        }

        private string CheckEmptyValue(string val)
        {
            if (String.IsNullOrEmpty(val))
            {
                return string.Empty;
            }
            else
            {
                return $"{val}, ";
            }
        }

        /// <summary>
        /// Compares text fields with string.Empty, so null counts as filled: an address built with
        /// new Address() has null lines and returns false.
        /// </summary>
        public bool AddressIsEmpty()
        {
            if (Id == 0 && EntityId == 0 && Line1 == string.Empty && Line2 == string.Empty && City == string.Empty
                && Zip == string.Empty && !StateId.HasValue && !CountryId.HasValue && !AddressTypeId.HasValue)
            { return true; }
            else
            { return false; } 
        }
    }

    public class AddressType
    {
        [Key]
        public long Id { get; set; }
        public string Name { get; set; }

    }
}
