using System;
using System.Reflection;

namespace SolvaTix
{
    /// <summary>
    /// A text value for an enum member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValueAttribute : Attribute
    {
        public string StringValue { get; }

        public StringValueAttribute(string value)
        {
            StringValue = value;
        }
    }

    public static class EnumHandler
    {
        /// <summary>
        /// The member's StringValue, or null when the member has none.
        /// </summary>
        public static string GetStringValue(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            StringValueAttribute attribute = field?.GetCustomAttribute<StringValueAttribute>();
            return attribute?.StringValue;
        }
    }
}
