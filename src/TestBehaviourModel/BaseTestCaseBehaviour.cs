/*
 * Base for all behaviours. It stores only the name given at construction, which stays settable, so
 * Name is whatever was passed in, including null.
 */
namespace HealthMonitor.TestBehaviourModel
{
    using HealthMonitor.Constants;
    using HealthMonitor.Interfaces;
    using HealthMonitor.TestAttributes;

    public class BaseTestCaseBehaviour : ITestBehaviour, INamedModel
    {
        private string behaviourName;

        public string Name
        {
            get { return behaviourName; }
            set { behaviourName = value; }
        }

        public BaseTestCaseBehaviour(string behaviourName)
        {
            this.behaviourName = behaviourName;
        }
    }
}
