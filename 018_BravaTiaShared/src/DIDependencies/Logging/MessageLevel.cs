/*
 * Flag levels with one bit each, so Warning | Error is 12.
 */
using System;

namespace BravaTia.Shared.DIDependencies.Logging;

[Flags]
public enum MessageLevel
{
    Debug = 1,
    Info = 2,
    Warning = 4,
    Error = 8,
    Fatal = 16
}
