/*
 * Links a person to a case under a person type, with case notes, a visibility level and an owning
 * office.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using Core.Db.Helpers;

namespace Core.Db.Models
{
    public class CasePerson : IEntity
    {
        public long Id { get; set; }
        public string CaseNotes { get; set; }

        /// <summary>
        /// IX_CasePersonType is unique on CaseId, PersonId and TypeId together, so the same person
        /// can appear on a case more than once only under different types.
        /// </summary>
        [Toolbelt.ComponentModel.DataAnnotations.Schema.Index("IX_CasePersonType", 1, IsUnique = true)]
        public long CaseId { get; set; }

        /// <summary>
        /// PersonId carries EntityRef. Unlike TypeId, VisibilityId and OfficeId, it has no
        /// navigation property in this class.
        /// </summary>
        [EntityRef]
        [Toolbelt.ComponentModel.DataAnnotations.Schema.Index("IX_CasePersonType", 2, IsUnique = true)]
        public long PersonId { get; set; }

        [Toolbelt.ComponentModel.DataAnnotations.Schema.Index("IX_CasePersonType", 3, IsUnique = true)]
        public long TypeId { get; set; }
        
        [ForeignKey("TypeId")]
        public PersonType PersonType { get; set; }

        public long VisibilityId { get; set; }

        [ForeignKey("VisibilityId")]
        public DataVisibilityModel Visibility { get; set; }

        public long OfficeId { get; set; }
        
        /// <summary>
        /// Office is left out of JSON, while OfficeId is still serialized.
        /// </summary>
        [ForeignKey("OfficeId")]
        [JsonIgnore]
        public Office Office { get; set; }
        
        public long? ExpungedForPersonId { get; set; } // nullable because record existed before this column was added and was not populated until the process was run
    }
}
