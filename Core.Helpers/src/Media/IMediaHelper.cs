using Core.Db.Models;

namespace Core.Helpers.Media
{
    /// <summary>
    /// Media records: locations, counts, folders.
    /// </summary>
    public interface IMediaHelper
    {
        void SetMediaLocation(Medium medium, long? languageTemplateId = null);
    }
}
