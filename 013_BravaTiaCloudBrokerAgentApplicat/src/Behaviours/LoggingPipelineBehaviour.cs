/*
 * MediatR pipeline step that wraps each request's handler call with debug log entries at start and
 * at completion, each stamped with the request type name and the UTC time. Any exception is logged
 * as an error and then passed on to the caller.
 */
using System.Diagnostics.CodeAnalysis;
using MediatR;
using Microsoft.Extensions.Logging;

namespace BravaTia.CloudBrokerAgent.Application.Behaviours;

[ExcludeFromCodeCoverage]
public class LoggingPipelineBehaviour<TRequest, TResponse>(ILogger<LoggingPipelineBehaviour<TRequest, TResponse>> logger)
    : IPipelineBehavior<TRequest, TResponse>
    where TRequest : IRequest<TResponse>
{
    public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next,
        CancellationToken cancellationToken)
    {
        try
        {
            logger.LogDebug("Starting request {RequestName}, {DateTimeUtc}", typeof(TRequest).Name,
                DateTime.UtcNow);
            // next() runs the remaining pipeline behaviours and the handler, so the completion
            // entry is written only after the handler succeeds.
            var result = await next();
            logger.LogDebug("Completed {RequestName}, {DateTimeUtc}", typeof(TRequest).Name,
                DateTime.UtcNow);
            return result;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error executing {RequestName}, {DateTimeUtc}", typeof(TRequest).Name,
                DateTime.UtcNow);
            // A bare throw keeps the original stack trace, so callers see the handler's own
            // failure and not one raised here.
            throw;
        }
    }
}
