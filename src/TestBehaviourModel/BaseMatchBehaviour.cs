/*
 * Presence behaviour that also carries a MatchValue flag, default true. The base is always built
 * with CheckExistence true; only the public setter can change it afterwards.
 */
namespace HealthMonitor.TestBehaviourModel
{
    using HealthMonitor.Constants;
    using HealthMonitor.Interfaces;
    using HealthMonitor.TestAttributes;

    public class BaseMatchBehaviour : BasePresenceBehaviour, IMatchBehaviour
    {
        private bool matchValue;

        public bool MatchValue { get { return this.matchValue; } set { this.matchValue = value; } }

        public BaseMatchBehaviour(string behaviourName, bool matchValue = true)
            : base(behaviourName, true)
        {
            this.matchValue = matchValue;
        }
    }
}
