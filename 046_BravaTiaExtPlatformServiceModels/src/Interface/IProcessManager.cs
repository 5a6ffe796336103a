namespace BravaTia.ExtPlatformService.Models.Interface
{
    /// <summary>
    /// Starts the ETL command and tells whether a process with a given name and command line runs.
    /// </summary>
    public interface IProcessManager
    {
        void RunCmd(string cmdPath, string cmdLineArgument);
        bool IsProcessRunning(string processName, string cmdLineArgument);
    }
}
