/*
 * Plain pair of an int Id and an optional Name.
 */
namespace Core.Db.Models
{
    public class EnumItem
    {
        public int Id { get; set; }
        public string? Name { get; set; }
    }
}
