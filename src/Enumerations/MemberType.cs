/*
 * Filter kinds, by time or by count, used as EventViewerBehaviour.FilterType.
 */
namespace HealthMonitor.Enumerations
{
    public enum MemberType
    {
        Time,
        Count
    }
}
