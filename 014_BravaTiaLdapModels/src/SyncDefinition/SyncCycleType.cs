namespace BravaTia.Ldap.Models.SyncDefinition
{
    /// <summary>
    /// How a sync cycle is scheduled.
    /// </summary>
    public enum SyncCycleType
    {
        /// <summary>
        /// The values start at 1, so the default of 0 is not a valid cycle type.
        /// </summary>
        Time = 1,
        Interval = 2,
        /// <summary>Week days at set times.</summary>
        Weekly = Time,
        WeekDay = Time,
        /// <summary>Every IntervalHours hours.</summary>
        Hourly = Interval
    }
}
