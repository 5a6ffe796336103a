/*
 * Formats array and generic type names for TypeExtensions, which passes its own naming method back
 * in, so element types and type arguments are named recursively.
 */
using System.Linq;
using BravaTia.Infrastructure.Utils.Extensions;

namespace BravaTia.Infrastructure.Utils.Formatters;

internal static class TypeFormatter
{
    internal static string FormatArrayType(Type type)
    {
        ArgumentNullException.ThrowIfNull(type);
        if (!type.IsArray)
        {
            throw new ArgumentException("Type must be an array type.", nameof(type));
        }   

        var elementType = type.GetElementType();
        // Rank minus one commas go inside the brackets: int[,] has rank 2 and gives [,], while a
        // jagged int[][] recurses on its element to give Int32[][].
        string rankSpecifiers = string.Concat(Enumerable.Repeat(",", type.GetArrayRank() - 1));
    
        return elementType.GetUserFriendlyTypeName() + "[" + rankSpecifiers + "]";
    }
    
    internal static string FormatGenericType(Type type, Func<Type, string>? nameProvider = null)
    {
        ArgumentNullException.ThrowIfNull(type);

        if (!type.IsGenericType)
        {
            throw new ArgumentException("Type must be a generic type.", nameof(type));
        }

        var typeNameProvider = nameProvider ?? DefaultTypeNameProvider;
        var typeName = ExtractGenericTypeName(type);
        var genericArguments = type.GetGenericArguments();

        return FormatWithArguments(typeName, genericArguments, typeNameProvider);
    }
    
    private static string ExtractGenericTypeName(Type type)
    {
        var fullName = type.Name;
        var backtickIndex = fullName.IndexOf('`');
        // Name carries an arity suffix, so List`1 becomes List; a name without a backtick is kept
        // whole.
        return backtickIndex > 0 ? fullName.Substring(0, backtickIndex) : fullName;
    }

    private static string FormatWithArguments(string typeName, Type[] genericArguments, Func<Type, string> nameProvider)
    {
        if (genericArguments.Length == 0)
        {
            return typeName;
        }

        var arguments = string.Join(", ", genericArguments.Select(nameProvider));
        return $"{typeName}<{arguments}>";
    }

    /// <summary>
    /// The default provider doesn't recurse, so List&lt;List&lt;int&gt;&gt; formats as
    /// List&lt;List`1&gt;.
    /// </summary>
    private static readonly Func<Type, string> DefaultTypeNameProvider = type => type.Name;
}
