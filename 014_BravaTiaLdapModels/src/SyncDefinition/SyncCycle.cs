/*
 * Serializable schedule: a SyncCycleType plus Intervals, each giving a start hour and minute,
 * IntervalHours and a WeekDay number. SyncDef holds one either in Cycle or as JSON in
 * SyncCycleJson.
 */
using System.Collections.Generic;
using BravaTia.Ldap.Models.Attributes;

namespace BravaTia.Ldap.Models.SyncDefinition
{
    [AllowedBinaryDeserialization]
    [System.Serializable]
    public class SyncCycle
    {
        public SyncCycleType Type { get; set; }
        public List<SyncCycleInterval> Intervals { get; set; }
    }

    [AllowedBinaryDeserialization]
    [System.Serializable]
    public class SyncCycleInterval
    {
        public int StartTimeHours { get; set; }
        public int StartTimeMinutes { get; set; }
        public int IntervalHours { get; set; }
        public int WeekDay { get; set; }
    }
}
