namespace HealthMonitor.TestOutputModel
{
    using HealthMonitor.Interfaces;
    using HealthMonitor.TestAttributes;

    /// <summary>
    /// Its Type attribute is "Proxy", which matches ProxyTestInput.
    /// </summary>
    [HealthMonitor.TestAttributes.Type("Proxy")]
    public class ProxyTestOutput : BaseTestCaseOutput<bool>
    {
        

        public ProxyTestOutput(bool result, IException exception = null, object data = null) : base(result, exception, data)
        {
        }
    }
}
