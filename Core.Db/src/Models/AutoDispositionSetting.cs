/*
 * Entity row giving one organization's auto-disposition setting for one offense type: an Active
 * flag and a follow-up day count.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using Core.Db.JsonConverters;

namespace Core.Db.Models
{
    public class AutoDispositionSetting
    {
        [Key]
        public long Id { get; set; }

        public bool Active { get; set; }

        /// <summary>
        /// Deserialization of this non-nullable int goes through NullToIntConverter instead of the
        /// default int reader.
        /// </summary>
        [JsonConverter(typeof(NullToIntConverter))]
        public int DaysToFollowUp { get; set; }

        public long OrganizationId { get; set; }

        [ForeignKey("OrganizationId")]
        public Organization Organization { get; set; }

        public long OffenseTypeId { get; set; }

        [ForeignKey("OffenseTypeId")]
        public OffenseType OffenseType { get; set; }

        public AutoDispositionSetting()
        {

        }

        /// <summary>
        /// Sets both the foreign key and the navigation from offenseType so they agree.
        /// OrganizationId stays 0 for the caller to set, and a null argument throws
        /// NullReferenceException when Id is read.
        /// </summary>
        public AutoDispositionSetting(OffenseType offenseType)
        {
            OffenseTypeId = offenseType.Id;
            OffenseType = offenseType;
        }
    }
}
