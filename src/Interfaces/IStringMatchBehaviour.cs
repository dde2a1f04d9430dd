/*
 * Adds case and trimming options to match behaviour for strings.
 */
namespace HealthMonitor.Interfaces
{
    public interface IStringMatchBehaviour : IMatchBehaviour, IPresenceBehaviour, ITestBehaviour, INamedModel
    {
        bool IgnoreCase { get;  }
        bool Trim { get; }
    }
}
