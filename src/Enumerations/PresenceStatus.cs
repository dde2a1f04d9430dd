/*
 * Two-state result of a presence check: absent or present.
 */
namespace HealthMonitor.Enumerations
{
    public enum PresenceStatus
    {
        Absent,
        Present
    }
}
