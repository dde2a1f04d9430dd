/*
 * Matcher input tagged "Environment" whose key is a string and whose expected value is any object;
 * unnamed constructions get the base class's counter-based name.
 */
namespace HealthMonitor.TestInputModel
{
    using HealthMonitor.TestAttributes;
    using System;

    [HealthMonitor.TestAttributes.Type("Environment")]
    public class EnvironmentSettingsTestInput : BaseMatcherInput<string, object>
    {
        public EnvironmentSettingsTestInput(string key, object value) : base(key, value)
        {
        }

        public EnvironmentSettingsTestInput(string name, string key, object value) : base(name, key, value)
        {
        }
    }
}
