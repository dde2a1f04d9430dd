namespace HealthMonitor.TestOutputModel
{
    using HealthMonitor.Interfaces;

    /// <summary>
    /// Has no TypeAttribute, so its output element gets no Type attribute.
    /// </summary>
    public class ProxyTestOutput : BaseTestCaseOutput<bool>
    {
        

        public ProxyTestOutput(bool result, IException exception = null, object data = null) : base(result, exception, data)
        {
        }
    }
}
