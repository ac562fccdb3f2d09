using Core.Db.Models;

namespace Core.Helpers.Permissions
{
    /// <summary>
    /// Identifies an entity for case-level permissions by id and entity type.
    /// </summary>
    public class CLPEntityIdAndType
    {
        public long Id { get; set; }
        public PermissionsEntityType Type { get; set; }

        public CLPEntityIdAndType()
        {
        }

        public CLPEntityIdAndType(long id, PermissionsEntityType type)
        {
            Id = id;
            Type = type;
        }
    }
}
