using System.Diagnostics.CodeAnalysis;
using FluentValidation;
using MediatR;

namespace BravaTia.CloudBrokerAgent.Application.Behaviours;

[ExcludeFromCodeCoverage]
public class ValidationPipelineBehaviour<TRequest, TResponse>(IEnumerable<IValidator<TRequest>> validators)
    : IPipelineBehavior<TRequest, TResponse>
    where TRequest : notnull
{
    public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next,
        CancellationToken cancellationToken)
    {
        // Runs the request's validators before its handler; their failures are thrown together as
        // one ValidationException, which the web API answers with 400.
        var context = new ValidationContext<TRequest>(request);
        var results = await Task.WhenAll(validators.Select(v => v.ValidateAsync(context, cancellationToken)));
        var failures = results.SelectMany(r => r.Errors).Where(f => f != null).ToList();
        if (failures.Count != 0)
        {
            throw new ValidationException(failures);
        }

        return await next();
    }
}
