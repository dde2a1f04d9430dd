/*
 * Severity levels that EventLogItem maps event log entry types onto.
 */
namespace HealthMonitor.Enumerations
{
    public enum EventStatus
    {
        Critical,
        Error,
        Warning,
        Information,
        Success
    }
}
