/*
 * Fetches the first attribute of type T declared on the enum member named by the value, or null
 * when it has none.
 */
using System;

namespace Meldator.Bim2.Common.Api.Common
{
    public static class EnumHelper
    {
        public static T GetAttributeOfType<T>(this Enum enumVal) where T : Attribute
        {
            var type = enumVal.GetType();
            var memInfo = type.GetMember(enumVal.ToString());
            var attributes = memInfo[0].GetCustomAttributes(typeof(T), false);
            return (attributes.Length > 0) ? (T)attributes[0] : null;
        }
    }
}
