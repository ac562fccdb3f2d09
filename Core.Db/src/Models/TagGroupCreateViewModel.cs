/*
 * Adds a list of tag strings and a colour string to TagGroup.
 */
using System.Collections.Generic;

namespace Core.Db.Models
{
    public class TagGroupCreateViewModel: TagGroup
    {
        public List<string> Tags { get; set; }
        public string Color { get; set; }
    }
}
