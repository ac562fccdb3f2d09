/*
 * A MaxLength validation attribute whose limit is fixed at 10000.
 */
using System.ComponentModel.DataAnnotations;

namespace Core.Db.Helpers
{
    public class TrackerMaxLengthAttribute : MaxLengthAttribute
    {
        public TrackerMaxLengthAttribute()
            : base(10000)
        {
        }
    }
}
