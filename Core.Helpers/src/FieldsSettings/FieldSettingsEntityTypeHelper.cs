using Core.Db.ElasticSearch;
using Core.Db.Models;
using Core.Db.Mongo;

namespace Core.Helpers.FieldsSettings
{
    /// <summary>
    /// Maps a view model type to the field-settings entity type.
    /// </summary>
    public static class FieldSettingsEntityTypeHelper
    {
        /// <summary>
        /// Item, case or person view models (Mongo or ES) give their entity type; any other type gives NotSupported.
        /// </summary>
        public static FieldEntityType TryToGetFieldEntityType<T>()
        {
            var type = typeof(T);
            if (typeof(ItemViewModel).IsAssignableFrom(type) || typeof(ItemViewModelES).IsAssignableFrom(type))
            {
                return FieldEntityType.Item;
            }
            if (typeof(CaseViewModel).IsAssignableFrom(type) || typeof(CaseViewModelES).IsAssignableFrom(type))
            {
                return FieldEntityType.Case;
            }
            if (typeof(PersonViewModel).IsAssignableFrom(type) || typeof(PersonViewModelES).IsAssignableFrom(type))
            {
                return FieldEntityType.Person;
            }
            return FieldEntityType.NotSupported;
        }
    }
}
