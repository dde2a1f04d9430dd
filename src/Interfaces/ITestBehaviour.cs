namespace HealthMonitor.Interfaces
{
    /// <summary>
    /// Settings a test case reads; XmlParser keys each behaviour by its Name.
    /// </summary>
    public interface ITestBehaviour : INamedModel
    {
    }
}
