/*
 * Event log filter settings; the status and ID filters are nullable, so either may be left unset.
 */
namespace HealthMonitor.Interfaces
{
    using HealthMonitor.Enumerations;

    public interface IEventViewerBehaviour : ITestBehaviour, INamedModel
    {
        MemberType FilterType { get; }

        EventStatus? StatusFilter { get; }

        int? EventIDFilter { get;}

        string SourceFilter { get; }
    }        
}
