/*
 * Boolean output tagged "GacAssembly" that also parses a full assembly display name into an
 * AssemblyName kept in a private field. The name is only parsed here, and the constructors throw
 * if it is malformed.
 */
namespace HealthMonitor.TestOutputModel
{
    using HealthMonitor.Interfaces;
    using HealthMonitor.TestAttributes;
    using System;
    using System.Reflection;

    [HealthMonitor.TestAttributes.Type("GacAssembly")]
    public class GacInstallationTestOutput : BaseTestCaseOutput<bool>
    {
                private AssemblyName assemblyName;

        /// <summary>
        /// The assembly name is not the output's name; this overload takes the counter-based
        /// default name.
        /// </summary>
        public GacInstallationTestOutput(string fullAssemblyName, bool result, IException exception = null, object data = null) : base(result, exception, data)
        {
            this.assemblyName = new AssemblyName(fullAssemblyName);
        }

        public GacInstallationTestOutput(string name, string fullAssemblyName, bool result, IException exception = null, object data = null) : base(name, result, exception, data)
        {
            this.assemblyName = new AssemblyName(fullAssemblyName);
        }
    }
}
