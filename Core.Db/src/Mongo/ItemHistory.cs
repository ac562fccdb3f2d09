/*
 * Item snapshot for history entries, adding the full location path.
 */
namespace Core.Db.Mongo
{
    public class ItemHistory : ItemViewModel
    {
        public string LocationFullPath { get; set; }
    }
}
