using System;
using System.Linq;
using System.Reflection;

namespace BravaTia.Ldap.Models.Enum
{
    public static class EnumName
    {
        /// <summary>
        /// The first declared name of the value, or null for a value the enum does not hold. In
        /// these enums several names share one value (the agent's and the service's words), and
        /// System.Enum.GetName may give any of them.
        /// </summary>
        public static string Of(Type enumType, object value)
        {
            var number = Convert.ToInt64(value);
            return enumType.GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => Convert.ToInt64(f.GetValue(null)) == number)?.Name;
        }
    }
}
