/*
 * Attaches a fixed string to whatever it decorates; the string is given at construction and read
 * back through Value.
 */
using System;

namespace Zentevik.Pronto.Editor
{
    public class StringValueAttribute : System.Attribute
    {
        private string _value;

        public StringValueAttribute(string value)
        {
            _value = value;
        }

        public string Value
        {
            get { return _value; }
        }
    }
}
