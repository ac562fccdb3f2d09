/*
 * Transaction contract with office, organization, notes, date, media count, and optional root
 * folder; a second, smaller contract carries only an id and a media count.
 */
using System;

namespace Core.Db.Helpers
{
    public interface ITransaction : IDbEntity
    {
        long OfficeId { get; set; }
        long? RootMediaFolderId { get; set; }
        int MediaAmount { get; set; }
        long Id { get; set; }

        string Notes { get; set; }

        DateTimeOffset Date { get; set; }
        long OrganizationId { get; set; }
    }

    public interface ITransactionViewModelMedia : IEntity
    {
        int MediaAmount { get; set; }
    }
}
