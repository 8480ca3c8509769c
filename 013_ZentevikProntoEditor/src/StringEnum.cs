using System;
using System.Reflection;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Reads the text that a StringValueAttribute attaches to an enum member.
    /// </summary>
    public class StringEnum
    {
        private Type enumType;

        public StringEnum(Type enumType)
        {
            this.enumType = enumType;
        }

        /// <summary>
        /// The string value of the member with the given name, or null when there is no such member.
        /// </summary>
        public string GetStringValue(string valueName)
        {
            if (!Enum.IsDefined(enumType, valueName))
                return null;
            return GetStringValue((Enum)Enum.Parse(enumType, valueName));
        }

        /// <summary>
        /// The string value of an enum member; the member's name when it has no StringValueAttribute.
        /// </summary>
        public static string GetStringValue(Enum value)
        {
            if (value == null)
                return null;
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field == null)
                return value.ToString();
            StringValueAttribute[] attributes = (StringValueAttribute[])field.GetCustomAttributes(typeof(StringValueAttribute), false);
            return attributes.Length > 0 ? attributes[0].Value : value.ToString();
        }
    }
}
