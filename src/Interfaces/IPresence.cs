/*
 * Presence checks: the behaviour's existence flag and an input's typed key.
 */
namespace HealthMonitor.Interfaces
{
    public interface IPresenceBehaviour : ITestBehaviour, INamedModel
    {
        bool CheckExistence { get; }
    }

    public interface IPresenceInput<TKey> : ITestCaseInput, INamedModel
    {
        TKey Key { get; }
    }  
}
