/*
 * Named behaviour holding a CheckExistence flag, which defaults to true.
 */
using System;

namespace HealthMonitor.TestBehaviourModel
{
    using HealthMonitor.Constants;
    using HealthMonitor.Interfaces;
    using HealthMonitor.TestAttributes;

    /// <summary>
    /// This key makes the behaviour container register the class under "Presence", so
    /// CreateReflectionInstance can build it from that key.
    /// </summary>
    [Type(TestCaseConstants.PRESENCE)]
    public class BasePresenceBehaviour : BaseTestCaseBehaviour, IPresenceBehaviour
    {
        private bool checkExistence;

        public bool CheckExistence { get { return checkExistence; } set { checkExistence = value; } }

        public BasePresenceBehaviour(string behaviourName, bool checkExistence = true) : base(behaviourName)
        {
            this.checkExistence = checkExistence;
        }
    }
}
