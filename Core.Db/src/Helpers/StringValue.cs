/*
 * An attribute that keeps one string, set in its constructor and read through Value.
 */
using System;

namespace Core.Db.Helpers
{
    public class StringValue : Attribute
    {
        private readonly string _value;

        public StringValue(string value)
        {
            _value = value;
        }

        public string Value
        {
            get { return _value; }
        }
    }
}
