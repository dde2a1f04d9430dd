/*
 * Outcome of a match check: absent, present, or value matched.
 */
namespace HealthMonitor.Enumerations
{
    public enum MatchStatus
    {
        Absent,
        Present,
        Matched
    }
}
