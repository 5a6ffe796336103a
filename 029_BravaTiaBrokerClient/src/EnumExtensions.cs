/*
 * Maps an enum value to a string, preferring its EnumMemberAttribute Value and falling back to the
 * lowercased member name.
 */
using System.Reflection;
using System.Runtime.Serialization;

namespace BravaTia.BrokerClient;

public static class EnumExtensions
{
    public static string GetEnumMemberValue(this Enum value)
    {
        try
        {
            var type = value.GetType();
            // Undefined values, such as 99, match no member, so the fallback returns "99".
            var memInfo = type.GetMember(value.ToString()).FirstOrDefault();
            var att = memInfo?.GetCustomAttributes(typeof(EnumMemberAttribute), false).FirstOrDefault() as EnumMemberAttribute;

            return att?.Value ?? value.ToString().ToLower();
        }
        catch (Exception)
        {
            return value.ToString().ToLower(); 
        }
        
    }
}
