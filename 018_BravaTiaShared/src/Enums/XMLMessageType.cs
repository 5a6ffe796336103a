/*
 * XML message kinds with fixed numbers; None, which is 0, is the default.
 */
namespace BravaTia.Shared.Enums;

public enum XMLMessageType
{
    None = 0,
    GetWorkstationsStatus3 = 1,
    WorkstationsStatus3 = 2,
}
