/*
 * Adds media files to a transaction through one generic method whose type parameter K has no
 * constraint; the language template id may be null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Db.Models;

namespace Core.Helpers.Transactions
{
    public interface ITransactionMediaFilesHelper
    {
        Task AddTransactionMedia<K>(long userId, long transactionId, List<MediumFileData> mediumFileData, long orgId, long officeId, long? currentLanguageTemplateId);
    }
}
