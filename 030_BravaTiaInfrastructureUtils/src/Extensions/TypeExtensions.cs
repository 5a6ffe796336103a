/*
 * Builds readable type names, working together with TypeFormatter for arrays and generic
 * arguments.
 */
using BravaTia.Infrastructure.Utils.Formatters;

namespace BravaTia.Infrastructure.Utils.Extensions;

public static class TypeExtensions
{
    private static readonly Type NullableType = typeof(Nullable<>);
    
    public static string GetUserFriendlyTypeName(this Type type)
    {
        ArgumentNullException.ThrowIfNull(type);

        if (type.IsNullableType())
        {
            var underlyingType = Nullable.GetUnderlyingType(type);
            // Nullable types become the underlying name plus ?, so int? gives Int32?.
            return $"{underlyingType.GetUserFriendlyTypeName()}?";
        }

        if (type.IsArray)
        {
            return TypeFormatter.FormatArrayType(type);
        }

        // Passing this method as the name provider recurses into arguments: Dictionary<string,
        // List<int?>> gives Dictionary<String, List<Int32?>>.
        return !type.IsGenericType ? type.Name : TypeFormatter.FormatGenericType(type, t => t.GetUserFriendlyTypeName());
    }

    public static bool IsNullableType(this Type type)
    {
        ArgumentNullException.ThrowIfNull(type);
        return type.IsGenericType && type.GetGenericTypeDefinition() == NullableType;
    }
}
