/*
 * Marker attribute with no members, usable only on properties.
 */
using System;

namespace Core.Db.Models
{
    [AttributeUsage(AttributeTargets.Property)]
    public class EntityRefAttribute : Attribute
    {
    }
}
