/*
 * Abstract person record with names, contact data, race and gender lookups, status flags, the
 * editing user and the owning organization; Id and Guid are not database-generated here. Build is
 * the only factory and always returns the concrete Person type. The race and gender navigations
 * are hidden from Newtonsoft JSON, while their ids stay.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Core.Db.Helpers;
using Newtonsoft.Json;

namespace Core.Db.Models
{
    public abstract class PersonBase
    {
        /// <summary>
        /// Sql Database Generated Id
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public virtual long Id { get; set; }

        /// <summary>
        /// Sql Database Generated Id replacement for External services
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public virtual Guid Guid { get; set; }

        /// <summary>
        /// Not mapped, so a value set here, including by Build, is not saved and is absent when the
        /// person is reloaded.
        /// </summary>
        [NotMapped]
        public string BusinessName { get; set; }

        [Required(ErrorMessage = "First name is required")]
        public string FirstName { get; set; }
        public string? MiddleName { get; set; }
        [Required(ErrorMessage = "Last name is required")]
        public string LastName { get; set; }

        /// <summary>
        /// Computed on each read from the three stored name parts, so it always matches them and
        /// has no column.
        /// </summary>
        [NotMapped]
        public string Name => UserUtility.GetName(FirstName, MiddleName, LastName);
        public string? Alias { get; set; }
        public string? DriverLicence { get; set; }
        [DataType(DataType.PhoneNumber)]
        public string? MobilePhone { get; set; }
        [DataType(DataType.PhoneNumber)]
        public string? OtherPhone { get; set; }
        [DataType(DataType.EmailAddress)]
        public string? Email { get; set; }
        public DateTimeOffset? Dob { get; set; }

        public long RaceId { get;set; }
        [ForeignKey("RaceId")]
        [JsonIgnore]
        public Race? Race { get; set; }

        public long GenderId { get; set; }
        [ForeignKey("GenderId")]
        [JsonIgnore]
        public Gender? Gender { get; set; }

        public bool? Deceased { get; set; }
        public bool? Juvenile { get; set; }

        [Required(ErrorMessage = "Active is required")]
        public bool Active { get; set; }

        /// <summary>
        /// ForeignKey to the user entity that has edited the person 
        /// </summary>
        public long? UserId { get; set; }
        [ForeignKey("UserId")]
        public User? User { get; set; }
        /// <summary>
        /// A plain id with no navigation property here, unlike race, gender and user.
        /// </summary>
        public long OrganizationId { get; set; }

        /// <summary>
        /// Copies the arguments into a new Person; when omitted, gender and race default to id 1.
        /// Active is left false, UserId is left null and Id is left 0, so callers must set these
        /// where they matter; for example, Build(b, f, m, l, e, 7) yields OrganizationId 7,
        /// GenderId 1 and RaceId 1.
        /// </summary>
        public static Person Build(string businessName, string firstName, string middleName, string lastName, string email, long orgId, long gender = 1, long race = 1)
        {
            return new Person
            {
                BusinessName = businessName,
                FirstName = firstName,
                MiddleName = middleName,
                LastName = lastName,
                Email = email,
                GenderId = gender,
                RaceId = race,
                OrganizationId = orgId
            };
        }
    }
}
