/*
 * Match behaviour adds a value-match flag to presence checks; inputs carry typed key-value pairs.
 */
namespace HealthMonitor.Interfaces
{
    public interface IMatchBehaviour : IPresenceBehaviour, ITestBehaviour, INamedModel 
    {
        bool MatchValue { get; }
    }

    public interface IMatcherInput<TKey, TValue> : ITestCaseInput, INamedModel
    {
        TKey Key { get; }
        TValue Value { get; }
    }
}
