/*
 * Contracts for records that carry a verification and an optional witness verification, each
 * linked by a nullable Guid plus its navigation. The entity ids and organization are read-only;
 * the transaction variant adds the item list it covers.
 */
using System;
using System.Collections.Generic;
using Core.Db.Mongo;
using System.ComponentModel.DataAnnotations.Schema;
using Core.Db.Helpers;

namespace Core.Db.Models
{
    /// <summary>
    /// Representation of a verifiable entity.
    /// </summary>
    public interface IVerifiable
    {
        Guid? VerificationId { get; set; }

        Verification Verification { get; set; }

        long VerificationEntityId { get; }

        Guid? WitnessVerificationId { get; set; }

        long? WitnessVerificationEntityId { get; }

        Verification WitnessVerification { get; set; }

        long VerificationParentEntityId { get; }

        /// <summary>
        /// The caller supplies the function that turns a VerificationBody into text.
        /// </summary>
        string GetVerificationDescription(Func<VerificationBody, string> getCustomVerificationDescription);

        long OrganizationId { get; }
    }

    /// <summary>
    /// A verifiable entity which has a list of items.
    /// </summary>
    public interface IVerifiableTransaction : IVerifiable
    {
        ICollection<ItemViewModel> Items { get; }
    }
}
