using Core.Db.Mongo;
using MongoDB.Bson;

namespace Core.Helpers.Automapper
{
    /// <summary>
    /// Fills the custom form data of a list view model from its document.
    /// </summary>
    public interface IFormListConverter
    {
        void Convert(IFormDataList destination, BsonDocument source, int formDataAmount);
    }
}
