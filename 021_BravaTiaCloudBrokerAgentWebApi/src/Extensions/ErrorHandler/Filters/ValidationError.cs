/*
 * A code and message pair, both nullable, excluded from code coverage measurement.
 */
using System.Diagnostics.CodeAnalysis;

namespace BravaTia.CloudBrokerAgent.WebApi.Extensions.ErrorHandler.Filters;

[ExcludeFromCodeCoverage]
public class ValidationError
{
    public string? Code { get; set; }

    public string? Message { get; set; }
}
