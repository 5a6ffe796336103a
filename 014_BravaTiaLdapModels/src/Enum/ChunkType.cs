/*
 * Position of a chunk in a sequence, numbered from 1; Start, Full and End alias the same three
 * values.
 */
namespace BravaTia.Ldap.Models.Enum
{
    /// <summary>
    /// First = 1
    /// Medium = 2
    /// Last = 3
    /// </summary>
    public enum ChunkType
    {
        First = 1,
        Medium = 2,
        Last = 3,
        Start = First,
        Full = Medium,
        End = Last
    }
}
