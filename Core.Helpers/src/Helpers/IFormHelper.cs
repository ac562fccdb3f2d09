using Core.Db.Models;
using MongoDB.Bson;

namespace Core.Helpers.Helpers
{
    /// <summary>
    /// Custom form values and fields.
    /// </summary>
    public interface IFormHelper
    {
        object GetFormFieldValue(TskFormValue value);
        Task RemoveDeletedFields(BsonArray forms, long orgId);
    }
}
