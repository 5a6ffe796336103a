/*
 * Carries one chunk of string data for a job and sync, with its chunk type, its chunk number and
 * the total number of chunks.
 */
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Models.Request
{
    public class StructureResultRequest
    {
        public int JobId { get; set; }
        public string StringData { get; set; }
        public SyncDef Sync { get; set; }
        public ChunkType Type { get; set; }
        public int ChunkNumber { get; set; }
        public int TotalChunks { get; set; }
    }
}
