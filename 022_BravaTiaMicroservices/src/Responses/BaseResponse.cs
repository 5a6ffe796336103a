/*
 * Carries an error message and an HTTP status. HasError follows from a non-empty ErrorMessage, and
 * StatusCode starts as BadRequest, so setting only a message yields a 400.
 */
using Microsoft.Extensions.Logging;
using System.Net;

namespace BravaTia.Microservices.Responses;

public class BaseResponse
{
    public virtual bool HasError => !string.IsNullOrEmpty(ErrorMessage);
    public virtual string ErrorMessage { get; set; }

    public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.BadRequest;

    public void WriteErrorResponse(Exception e, string text, ILogger? logger = null, bool throwEx = false)
    {
        if (throwEx) throw e;
        logger?.LogError(e, text);
        ErrorMessage = text + " " + e.Message;
    }

    public void WriteBatchErrorResponse(Exception e, string text, ILogger? logger = null)
    {
        logger?.LogError(e, text);
        // The text is appended after a comma without the exception message; the first call on an
        // empty response gives ", text".
        ErrorMessage = ErrorMessage + ", " + text;
    }
}
