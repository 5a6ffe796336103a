namespace BravaTia.Ldap.Models.Enum
{
    /// <summary>
    /// SyncNow = 0
    /// JobStarted=1
    /// ScanStarted=2
    /// ScanCompleted=3
    /// UploadStarted=4
    /// UploadCompleted=5
    /// StructureResultStarted=6
    /// StructureResultCompleted=7
    /// UploadFromDssStarted=8
    /// UploadFromDssCompleted=9
    /// JalderenProcessingStarted=10
    /// JalderenProcessingCompleted=11
    /// JobFinished=12
    /// JobFailed=13
    /// JobStopped=14    
    /// </summary>
    public enum SyncJobStatus
    {
        /// <summary>
        /// Values follow the order of job stages; the last three are the end states.
        /// </summary>
        SyncNow = 0,
        
        JobStarted = 1,
        
        ScanStarted = 2,
        ScanCompleted = 3,

        UploadStarted = 4,
        UploadCompleted = 5,

        StructureResultStarted = 6,
        StructureResultCompleted = 7,

        UploadFromDssStarted = 8,
        UploadFromDssCompleted = 9,

        JalderenProcessingStarted = 10,
        JalderenProcessingCompleted = 11,

        /// <summary>
        /// JobFinished, JobFailed and JobStopped end a job; every other value is a stage still
        /// running.
        /// </summary>
        JobFinished = 12,
        JobFailed = 13,
        JobStopped = 14

    }
}
