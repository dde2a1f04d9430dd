/*
 * Result for one test input: a nullable status, any error, and text forms of the result and data.
 * The generic form adds a typed Result.
 */
namespace HealthMonitor.Interfaces
{
    public interface ITestCaseOutput : INamedModel
    {
        IException TestError { get; }

        bool? Status { get; set; }

        string GetResult();

        string GetData();
    } 

    public interface ITestCaseOutput<T> : ITestCaseOutput, INamedModel
    {
        T Result { get; }
    }
}
