/*
 * Kinds of process release, numbered from 0 (Suspend) to 5 (Release).
 */
namespace BravaTia.Shared.Models;

public enum ReleaseType
{
    Suspend,
    Script,
    Extension,
    Closed,
    Forbidden,
    Release
}
