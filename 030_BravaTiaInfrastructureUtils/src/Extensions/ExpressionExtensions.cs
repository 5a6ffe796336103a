/*
 * Turns a typed member selector such as x => x.Id into an object-returning lambda over a fresh
 * parameter of the same name, boxing value-typed members. ExtractMemberExpression finds the member
 * access and ParameterReplacer rebinds it to the new parameter.
 */
using System.Linq.Expressions;

namespace BravaTia.Infrastructure.Utils.Extensions;

public static class ExpressionExtensions
{
    public static Expression<Func<T, object>> ToUntypedPropertyExpression<T, TProperty>(
        this Expression<Func<T, TProperty>> expression)
    {
        ArgumentNullException.ThrowIfNull(expression);
        var memberExpression = ExtractMemberExpression(expression.Body);

        // Anything but a member access, bare or inside a conversion, is rejected, so a method call
        // like x => x.Get() throws here.
        if (memberExpression is null)
        {
            throw new ArgumentException("Expression must be a property or field access expression.", nameof(expression));
        }

        var parameter = Expression.Parameter(typeof(T), expression.Parameters[0].Name);
        // Rebinds the original member access onto the fresh parameter, so field selectors and
        // nested paths keep the same members as the original.
        var property = new ParameterReplacer(expression.Parameters[0], parameter).Visit(memberExpression);
        // The unwrapped member keeps its own type, so a selector x => x.IntProp typed as long
        // boxes an int; reference types need no conversion.
        var conversion = property.Type.IsValueType
            ? Expression.Convert(property, typeof(object))
            : (Expression)property;

        return Expression.Lambda<Func<T, object>>(conversion, parameter);
    }

    private static MemberExpression? ExtractMemberExpression(Expression expression) => expression switch
    {
        MemberExpression member => member,
        UnaryExpression { NodeType: ExpressionType.Convert, Operand: MemberExpression operandMember } => operandMember,
        _ => null
    };

    private sealed class ParameterReplacer : ExpressionVisitor
    {
        private readonly ParameterExpression _source;
        private readonly ParameterExpression _target;

        public ParameterReplacer(ParameterExpression source, ParameterExpression target)
        {
            _source = source;
            _target = target;
        }

        /// <summary>
        /// Only the exact source parameter instance is replaced; any other parameter is left
        /// unchanged.
        /// </summary>
        protected override Expression VisitParameter(ParameterExpression node) =>
            node == _source ? _target : base.VisitParameter(node);
    }
}
