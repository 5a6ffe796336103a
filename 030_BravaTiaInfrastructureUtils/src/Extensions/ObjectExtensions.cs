/*
 * Tests values against their type's default, counting null as default too, and builds fallback and
 * conditional-action helpers on that test.
 */
namespace BravaTia.Infrastructure.Utils.Extensions;

public static class ObjectExtensions
{
    public static bool IsDefault<T>(this T value) where T : struct =>
        EqualityComparer<T>.Default.Equals(value, default);

    public static bool IsNullOrDefault<T>(this T value)
    {
        if (value is null)
        {
            return true;
        }

        var type = typeof(T);

        if (!type.IsGenericType || type.GetGenericTypeDefinition() != typeof(Nullable<>))
        {
            return EqualityComparer<T>.Default.Equals(value, default);
        }
        
        // A nullable that holds a value is compared, boxed, with the underlying type's default, so
        // an int? holding 0 counts as default just like null.
        return EqualityComparer<object>.Default.Equals(value, Activator.CreateInstance(Nullable.GetUnderlyingType(type)!));
    }

    public static T IfNullOrDefault<T>(this T value, T alternative)
    {
        return value.IsNullOrDefault() ? alternative : value;
    }
    
    public static T IfNotNullOrDefault<T>(this T value, Action<T> action)
    {
        if (!value.IsNullOrDefault())
        {
            action(value);
        }
        return value;
    }
}
