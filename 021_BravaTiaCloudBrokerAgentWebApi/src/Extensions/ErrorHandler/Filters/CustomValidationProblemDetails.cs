/*
 * Problem-details payload that carries validation failures as a flat sequence of ValidationError
 * items under the JSON name errors, the same name the base class uses for its dictionary of
 * messages.
 */
using Microsoft.AspNetCore.Mvc;
using BravaTia.CloudBrokerAgent.Helpers.Models;
using System.Text.Json.Serialization;

namespace BravaTia.CloudBrokerAgent.WebApi.Extensions.ErrorHandler.Filters
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public sealed class CustomValidationProblemDetails : ValidationProblemDetails
    {
        /// <summary>
        ///     Contains the list of errors that occurred.
        /// </summary>
        [JsonPropertyName("errors")]
        public IEnumerable<ValidationError> Errors { get; } = Array.Empty<ValidationError>();

        /// <summary>
        /// Leaves Errors as the empty array, so serializing it yields an empty list rather than
        /// null.
        /// </summary>
        public CustomValidationProblemDetails()
        {
        }

        /// <summary>
        ///     Creates instance of <see cref="CustomValidationProblemDetails" /> with the specified errors.
        /// </summary>
        /// <param name="errors">Errors that occurred.</param>
        public CustomValidationProblemDetails(IEnumerable<ValidationError> errors)
        {
            Errors = errors;
        }
    }
}
