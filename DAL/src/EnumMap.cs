/*
 * Builds the description of every value of one enum type once, through EnumUtil.EnumToDictionary,
 * and then answers lookups by enum value or by integer value.
 */
using System;
using System.Collections.Generic;

namespace DAL
{
    public class EnumMap
    {
        private Type enumType;
        private Dictionary<System.Enum, string> enums = null;
        public EnumMap(Type enumType)
        {
            this.enumType = enumType;
            enums = EnumUtil.EnumToDictionary(enumType, e => e.GetDescription());
        }
        public string GetDescription(Enum item)
        {
            // A value outside the declared members, such as an integer cast to the enum, falls
            // back to its ToString text instead of throwing.
            if (enums.ContainsKey(item)) return enums[item];
            return item.ToString();
        }
        public Dictionary<int, string> EnumDictionary
        {
            get
            {
                Dictionary<int, string> datas = new Dictionary<int, string>();
                foreach (var p in Enums)
                {
                    // Parsing the member's name back gives its underlying number; for example, a
                    // member declared as 3 becomes key 3. The cast to int needs an int-based enum.
                    int value = (int)Enum.Parse(p.Key.GetType(), p.Key.ToString());
                    string description = p.Key.GetDescription();
                    datas.Add(value, description);
                }
                return datas;
            }
        }
        public Dictionary<Enum, string> Enums
        {
            get
            {
                return enums;
            }
        }
    }
}
