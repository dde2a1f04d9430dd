/*
 * String values for a target's kind; TargetsBehaviour defaults to PROCESS.
 */
namespace HealthMonitor.Constants
{
    public class TargetTypes
    {
        public const string PROCESS = "Process";
        public const string ASSEMBLY = "File";
    }
}
