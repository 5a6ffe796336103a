/*
 * Serializable response base with an explicitly set HasError flag. ErrorType starts as General and
 * StatusCode as BadRequest, so a successful response must set StatusCode itself.
 */
using System;
using BravaTia.Ldap.Models.Enum;
using System.Net;

namespace BravaTia.Ldap.Models.Response
{
    [Serializable]
    public class BaseResponse
    {
        public virtual int? NewObjectId { get; set; }

        public virtual bool HasError { get; set; }

        public virtual string ErrorMessage { get; set; }

        public virtual ResponseErrorType? ErrorType { get; set; } = ResponseErrorType.General;

        public virtual HttpStatusCode StatusCode { get; set; } = HttpStatusCode.BadRequest;
    }
}
