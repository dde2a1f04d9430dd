/*
 * Boolean output tagged "Msi" with a settable Version string that the constructors leave null;
 * Status comes from the boolean result, or is null when an error is given.
 */
namespace HealthMonitor.TestOutputModel
{
    using HealthMonitor.Interfaces;
    using System;
    using HealthMonitor.TestAttributes;

    [HealthMonitor.TestAttributes.Type("Msi")]
    public class MsiInstallationTestOutput : BaseTestCaseOutput<bool>
    {
        

        public MsiInstallationTestOutput(bool result, IException exception = null, object data = null) : base(result, exception, data)
        {
        }

        public MsiInstallationTestOutput(string name, bool result, IException exception = null, object data = null) : base(name, result, exception, data)
        {
        }

        public string Version { get; set; }
    }
}
