/*
 * Boolean output tagged "Service" that also keeps the ServiceControllerStatus observed for the
 * service.
 */
namespace HealthMonitor.TestOutputModel
{
    using HealthMonitor.Interfaces;
    using HealthMonitor.TestAttributes;
    using System;
    using System.ServiceProcess;

    [HealthMonitor.TestAttributes.Type("Service")]
    public class ServiceStatusTestOutput : BaseTestCaseOutput<bool>
    {
                private ServiceControllerStatus status;

        public ServiceStatusTestOutput(bool result, ServiceControllerStatus status, IException exception = null, object data = null) : base(result, exception, null)
        {
            this.Status = status;
        }

        public ServiceStatusTestOutput(string name, bool result, ServiceControllerStatus status, IException exception = null, object data = null) : base(name, result, exception, data)
        {
            this.Status = status;
        }

        /// <summary>
        /// Hides the base bool? Status. Code that reaches the object through the base class or
        /// through ITestCaseOutput, as XmlParser does, still sees the boolean status derived from
        /// the result and the error.
        /// </summary>
        public new ServiceControllerStatus Status
        {
            get
            {
                return this.status;
            }
            private set
            {
                this.status = value;
            }
        }
    }
}
