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
        JobStopped = 14,

        // The agent (043), the service (037) and the DAL (017) name the same stages in their own
        // words; each name below shares the value of the stage it stands for. Statuses travel
        // between agent and service as numbers.
        /// <summary>A sync-now request queued for the agent (SyncNowWorker, GetSyncNowJobsForAgent); the agent's idle cache state.</summary>
        Pending = SyncNow,
        NewJobCreated = SyncNow,
        Scheduled = SyncNow,
        /// <summary>The agent asks for a job (Requested) and the service creates it (JobCreated); FailedSyncCleanupJob's pre-scan range starts here.</summary>
        JobCreated = JobStarted,
        JobsCreated = JobStarted,
        Initial = JobStarted,
        Requested = JobStarted,
        Started = JobStarted,
        Starting = JobStarted,
        /// <summary>The agent scans the directory.</summary>
        Working = ScanStarted,
        QueryData = ScanStarted,
        /// <summary>The scan is done; the last pre-scan status of FailedSyncCleanupJob.</summary>
        Ready = ScanCompleted,
        WaitUserApprove = ScanCompleted,
        /// <summary>The agent uploads the scan result chunks; FailedSyncCleanupJob compares the stored chunk count.</summary>
        Saving = UploadStarted,
        Uploading = UploadStarted,
        ScanDataRetrieved = UploadStarted,
        /// <summary>
        /// The agent has sent every chunk (Success). The service checks the chunks of this status
        /// (CreateJobForFailed) and ScanResultJob claims it (WaitingJALDEREN), moving it one value on,
        /// to ReadyForProcessing, which ScanResultJobWorker processes.
        /// </summary>
        Success = UploadCompleted,
        CreateJobForFailed = UploadCompleted,
        WaitingJALDEREN = UploadCompleted,
        ReadyForProcessing = StructureResultStarted,
        ScanResultProcessed = StructureResultStarted,
        ReadyForPublishingStructureResult = StructureResultCompleted,
        StructureResultPublished = UploadFromDssStarted,
        /// <summary>
        /// The BravaTia server has taken the structure result (it sets WaitingJALDEREN...); ScanResultJob
        /// claims the job, one value on, to ReadyForUploadDataToJalderen, and finishes it.
        /// </summary>
        WaitingJALDERENForServerCreation = UploadFromDssCompleted,
        WaitingJALDERENForServerDeletion = UploadFromDssCompleted,
        ReadyForUploadDataToJalderen = JalderenProcessingStarted,
        Finished = JobFinished,
        Failed = JobFailed,
        Fail = JobFailed,
        FailedOnServer = JobFailed
    }
}
