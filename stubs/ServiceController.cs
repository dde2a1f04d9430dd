// Stand-in for System.ServiceProcess.ServiceController: this machine has no Windows service
// control manager, so the status is read from Debian's service scripts and running processes.
using System.Diagnostics;
using System.IO;

namespace System.ServiceProcess
{
    /// <summary>
    /// The values Windows gives these states.
    /// </summary>
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4
    }

    /// <summary>
    /// A service is installed when /etc/init.d/NAME exists, and running while a process named NAME
    /// runs.
    /// </summary>
    public class ServiceController : ComponentModel.Component
    {
        private readonly string serviceName;

        public ServiceController(string name)
        {
            this.serviceName = name;
        }

        /// <summary>
        /// Throws InvalidOperationException for a service that is not installed.
        /// </summary>
        public ServiceControllerStatus Status
        {
            get
            {
                if (!File.Exists(Path.Combine("/etc/init.d", this.serviceName)))
                {
                    throw new InvalidOperationException($"Service {this.serviceName} was not found on this computer.");
                }
                return Process.GetProcessesByName(this.serviceName).Length > 0 ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
            }
        }
    }
}
