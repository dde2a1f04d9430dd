/*
 * Flags for read and write access, and the input path a check examines.
 */
namespace HealthMonitor.Interfaces
{
    public interface IAccessBehaviour : ITestBehaviour, INamedModel
    {
        bool Read { get; }

        bool Write { get; }
    }

    public interface IAccessInput : ITestCaseInput, INamedModel
    {
        string Path { get; }
    }
}
