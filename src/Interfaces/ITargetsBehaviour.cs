/*
 * Names a set of targets and their kind, such as TargetTypes values.
 */
namespace HealthMonitor.Interfaces
{
    public interface ITargetsBehaviour : ITestBehaviour, INamedModel
    {
        string[] Targets { get; }

        string TargetType { get; }
    }
}
