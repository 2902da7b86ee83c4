/*
 * Turns enum members into display text. EnumToDictionary pairs each value of a type with text from
 * a function the caller passes in, and GetDescription reads a member's DescriptionAttribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
namespace DAL
{
    public static class EnumUtil
    {
        public static Dictionary<Enum, string> EnumToDictionary(Type enumType, Func<Enum, string> getText)
        {
            if (!enumType.IsEnum)
            {
                throw new ArgumentException("传入的参数必须是枚举类型！", "enumType");
            }
            Dictionary<Enum, string> enumDictionary = new Dictionary<Enum, string>();
            // GetValues lists one entry per member, so two names that share a value produce equal
            // keys, and Add then throws ArgumentException for such enums.
            Array enumValues = Enum.GetValues(enumType);
            foreach (Enum enumValue in enumValues)
            {
                string text = getText(enumValue);
                enumDictionary.Add(enumValue, text);
            }
            return enumDictionary;
        }
        /// <summary>
        /// 获取某枚举项的备注描述
        /// </summary>
        /// <param name="value" type="Enum">某个具体枚举项</param>
        /// <returns type="string">描述文本</returns>
        public static string GetDescription(this Enum value, bool nameInstead = true)
        {
            if (value == null) return null;
            Type type = value.GetType();
            // GetName returns null for a value that matches no member, such as an undefined cast
            // integer or a combination of flags, so such values get null.
            string name = Enum.GetName(type, value);
            if (name == null)
            {
                return null;
            }
            System.Reflection.FieldInfo field = type.GetField(name);
            DescriptionAttribute valueDescripton = Attribute.GetCustomAttribute(field,
                typeof(DescriptionAttribute)) as DescriptionAttribute;
            // nameInstead only matters when the attribute is missing: when it is true the member
            // name is returned, and when it is false null is returned.
            if (valueDescripton == null && nameInstead)
                return name;
            return valueDescripton == null ? null : valueDescripton.Description;
        }
    }
}
