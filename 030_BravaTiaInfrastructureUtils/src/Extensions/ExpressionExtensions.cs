using System.Linq.Expressions;

namespace BravaTia.Infrastructure.Utils.Extensions;

public static class ExpressionExtensions
{
    /// <summary>
    /// Rebuilds the selector on a fresh parameter, boxing value-type members so the result fits
    /// Func&lt;T, object&gt;.
    /// </summary>
    public static Expression<Func<T, object>> ToUntypedPropertyExpression<T, TProperty>(
        this Expression<Func<T, TProperty>> expression)
    {
        ArgumentNullException.ThrowIfNull(expression);
        var memberExpression = ExtractMemberExpression(expression.Body);

        if (memberExpression is null)
        {
            throw new ArgumentException("Expression must be a property or field access expression.", nameof(expression));
        }

        var parameter = Expression.Parameter(typeof(T), expression.Parameters[0].Name);
        // Looks the member up by name on T, so a field selector or a member reached through a
        // nested path resolves differently from the original.
        var property = Expression.Property(parameter, memberExpression.Member.Name);
        var conversion = typeof(TProperty).IsValueType
            ? Expression.Convert(property, typeof(object))
            : (Expression)property;

        return Expression.Lambda<Func<T, object>>(conversion, parameter);
    }

    /// <summary>
    /// Also unwraps a Convert node, which appears when a value-type member is selected through a
    /// wider type.
    /// </summary>
    private static MemberExpression? ExtractMemberExpression(Expression expression) => expression switch
    {
        MemberExpression member => member,
        UnaryExpression { NodeType: ExpressionType.Convert, Operand: MemberExpression operandMember } => operandMember,
        _ => null
    };
}
