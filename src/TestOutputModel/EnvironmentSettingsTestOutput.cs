/*
 * Boolean output tagged "Environment", matching the environment input's tag; Status follows the
 * boolean result unless an error is passed, in which case it is null.
 */
namespace HealthMonitor.TestOutputModel
{
    using HealthMonitor.Interfaces;
    using HealthMonitor.TestAttributes;
    using System;

    [HealthMonitor.TestAttributes.Type("Environment")]
    public class EnvironmentSettingsTestOutput : BaseTestCaseOutput<bool>
    {
        

        public EnvironmentSettingsTestOutput(bool result, IException exception = null, object data = null) : base(result, exception, data)
        {
        }

        public EnvironmentSettingsTestOutput(string name, bool result, IException exception = null, object data = null) : base(name, result, exception, data)
        {
        }
    }
}
