/*
 * Marker attribute for properties; it holds no data and defines no behaviour of its own.
 */
namespace Core.Db.Helpers;

[AttributeUsage(AttributeTargets.Property)]
public class HSTopLevelAttribute : Attribute
{
    public HSTopLevelAttribute()
    {
    }
}
