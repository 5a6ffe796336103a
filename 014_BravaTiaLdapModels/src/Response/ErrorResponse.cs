/*
 * Error-only response base whose HasError is computed rather than stored. It is true only when
 * ErrorMessages holds at least one entry, so setting ErrorType or ErrorStatusCode alone leaves it
 * false.
 */
using BravaTia.Ldap.Models.Enum;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace BravaTia.Ldap.Models.Response
{
    /// <summary>
    /// This class is only for errors, doesn't contain anything about successful response.
    /// </summary>
    public class ErrorResponse
    {
        public virtual List<string> ErrorMessages { get; set; } = new List<string>();

        public virtual ResponseErrorType ErrorType { get; set; } = ResponseErrorType.General;

        /// <summary>
        /// Not initialized, so it stays 0, which is no HttpStatusCode member, until it is set.
        /// </summary>
        public virtual HttpStatusCode ErrorStatusCode { get; set; }

        public virtual bool HasError => ErrorMessages != null && ErrorMessages.Any();

        public override string ToString()
        {
            // Messages are comma-joined first, so ["a","b"] gives "a,b; HasError=True, ...".
            var errMessage = string.Join(",", ErrorMessages);
            return $"{errMessage}; HasError={HasError}, ErrorType={ErrorType}, ErrorStatusCode={ErrorStatusCode}";
        }
    }
}
