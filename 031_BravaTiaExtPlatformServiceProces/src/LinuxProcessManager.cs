namespace BravaTia.ExtPlatformService.ProcessManager
{
    using BravaTia.ExtPlatformService.Models.Interface;

    public class LinuxProcessManager : IProcessManager
    {
        public void RunCmd(string cmdPath, string cmdLineArgument)
        {
            throw new System.PlatformNotSupportedException();
        }

        public bool IsProcessRunning(string processName, string cmdLineArgument)
        {
            throw new System.PlatformNotSupportedException();
        }
    }
}
