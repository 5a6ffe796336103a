/*
 * Error categories for ErrorResponse; no member has an explicit value, so they are numbered from
 * zero in declaration order.
 */
namespace BravaTia.ExtPlatformService.Models.BravaTia
{
    public enum ErrorTypes
    {
        Custom,
        BadResponse,
        NoSession,
        InvalidCredentials,
        AuthenticationError,
        UnknownClientRequestError,
        FirebirdNotSupported,
        LicenseMissingSnow,
        BravaTiaInternalError,
        NoBravaTiaConnection
    }
}
