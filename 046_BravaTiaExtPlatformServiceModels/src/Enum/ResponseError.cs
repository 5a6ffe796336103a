/*
 * Result codes: SUCCESS is zero, and each later member counts up by one in declaration order.
 */
namespace BravaTia.ExtPlatformService.Models.Enum
{
    public enum ResponseError
    {
        SUCCESS = 0,
        DUPLICATED_REQUEST,
        CANNOT_FIND_RECORDS,
        ProcessAlreadyRunning,
        ApplicationError,
        ErrorConnectingDb,
        EtlFailed,
        Other
    }
}
