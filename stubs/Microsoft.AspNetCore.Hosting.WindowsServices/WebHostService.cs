// Stands in for Microsoft.AspNetCore.Hosting.WindowsServices.WebHostService: a Windows service
// (ServiceBase) that starts the given web host on Start and stops it on Stop, with the four hooks
// a derived service overrides.
using System.ServiceProcess;

namespace Microsoft.AspNetCore.Hosting.WindowsServices
{
    public class WebHostService : ServiceBase
    {
        private readonly IWebHost _host;

        public WebHostService(IWebHost host)
        {
            _host = host;
        }

        protected sealed override void OnStart(string[] args)
        {
            OnStarting(args);
            _host.Start();
            OnStarted();
        }

        protected sealed override void OnStop()
        {
            OnStopping();
            try
            {
                _host.StopAsync().GetAwaiter().GetResult();
            }
            finally
            {
                _host.Dispose();
                OnStopped();
            }
        }

        protected virtual void OnStarting(string[] args) { }

        protected virtual void OnStarted() { }

        protected virtual void OnStopping() { }

        protected virtual void OnStopped() { }
    }
}
