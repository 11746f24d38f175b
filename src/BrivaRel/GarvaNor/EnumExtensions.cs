using System;
using System.ComponentModel;
using System.Reflection;

namespace BrivaRel.GarvaNor
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The text of the member's [Description] attribute, or the member's name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            FieldInfo objField = value.GetType().GetField(value.ToString());
            DescriptionAttribute objDescription = objField == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(objField, typeof(DescriptionAttribute));
            return objDescription == null ? value.ToString() : objDescription.Description;
        }
    }
}
