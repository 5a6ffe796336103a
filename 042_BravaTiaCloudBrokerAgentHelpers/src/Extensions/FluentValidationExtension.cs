/*
 * Adds a FluentValidation rule that passes only for a non-null absolute Uri; the overload for
 * nullable properties first adds NotEmpty, so null also fails that rule.
 */
using FluentValidation;

namespace BravaTia.CloudBrokerAgent.Helpers.Extensions;

public static class FluentValidationExtension
{
    public static IRuleBuilderOptions<T, Uri> IsValidUri<T>(this IRuleBuilderOptions<T, Uri> builderOptions)
    {
        return builderOptions.Must(uri => uri != null && uri.IsAbsoluteUri)
            .WithMessage("'{PropertyName}' must be a valid absolute URI.");
    }

    public static IRuleBuilderOptions<T, Uri> IsValidUri<T>(this IRuleBuilder<T, Uri?> builder)
    {
        return IsValidUri(builder.NotEmpty());
    }
}
