/*
 * Location fields: an optional location id plus two location strings.
 */
namespace Core.Db.Models
{
    public interface ILocationModel
    {        
        long? LocationId { get; set; }

        string Location { get; set; }

        string FullLocation { get; set; }
    }

}
