/*
 * Flat read model of one chain-of-custody entry. It records who issued items to whom, from which
 * location, for what reason and when, together with organization and office names. It also carries
 * the verification state for the main party and, separately, for a witness. UniqueId, not Id, is
 * the entity key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class ChainOfCustodyViewModel
    {
        [Key]
        public Guid UniqueId { get; set; }

        public long Id { get; set; }
        /// <summary>
        /// Type is a free string; nothing here limits its values.
        /// </summary>
        public string Type { get; set; }
        public long IssuedFromId { get; set; }
        /// <summary>
        /// IssuedFrom, IssuedTo and WitnessName are NotMapped. Only their ids come from the store,
        /// so the names stay null unless they are filled in after loading.
        /// </summary>
        [NotMapped]
        public string IssuedFrom { get; set; }
        public long IssuedToId { get; set; }
        [NotMapped]
        public string IssuedTo { get; set; }
        public string Notes { get; set; }
        public DateTimeOffset Date { get; set; }
        /// <summary>
        /// LocationId, ReasonId, MethodId and the related dates are nullable, so readers must
        /// handle entries that lack them.
        /// </summary>
        public long? LocationId { get; set; }
        public string LocationFullPath { get; set; }
        public long? ReasonId { get; set; }
        public string ReasonName { get; set; }
        public DateTimeOffset? ExpectedReturnDate { get; set; }
        public long? MethodId { get; set; }
        public DateTimeOffset? ActualDisposedDate { get; set; }
        /// <summary>
        /// Organization and Office here are plain name strings, not navigations as in the entity
        /// models.
        /// </summary>
        public string Organization { get; set; }
        public string CorrespondentOrganization { get; set; }
        public string Office { get; set; }
        public long OfficeId { get; set; }
        public string issuedFromOrgName { get; set; }
        public string issuedFromOfficeName { get; set; }
        public string issuedToOrgName { get; set; }
        public string issuedToOfficeName { get; set; }

        public long? WitnessId { get; set; }
        [NotMapped]
        public string WitnessName { get; set; }

        /// <summary>
        /// Nullable id, name and request and response dates for the main verification. The
        /// Witness-prefixed group below has the same shape for the witness.
        /// </summary>
        public long? VerificationStatusId { get; set; }
        public string VerificationStatusName { get; set; }
        public DateTimeOffset? VerificationResponseDate { get; set; }
        public DateTimeOffset? VerificationRequestedDate { get; set; }

        public long? WitnessVerificationStatusId { get; set; }
        public string WitnessVerificationStatusName { get; set; }
        public DateTimeOffset? WitnessVerificationResponseDate { get; set; }
        public DateTimeOffset? WitnessVerificationRequestedDate { get; set; }
    }
}
