namespace HealthMonitor.Interfaces
{
    /// <summary>
    /// One item a test case runs against, named so its output can be paired with it.
    /// </summary>
    public interface ITestCaseInput : INamedModel
    {
    }
}
