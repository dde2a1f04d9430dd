/*
 * Behaviour listing target names and their kind, registered under the Targets key. Both values are
 * set only by the constructors.
 */
using System;

namespace HealthMonitor.TestBehaviourModel
{
    using HealthMonitor.Constants;
    using HealthMonitor.Interfaces;
    using HealthMonitor.TestAttributes;

    [Type(TestCaseConstants.TARGETS)]
    public class TargetsBehaviour : BaseTestCaseBehaviour, ITargetsBehaviour
    {
        #region interface properties

        public string[] Targets { get; private set; }

        public string TargetType { get; private set; }

        #endregion

        #region constructors

        /// <summary>
        /// The one-argument form gives TargetType PROCESS and an empty array, so Targets is not
        /// null. The params form still stores null if a caller passes null explicitly.
        /// </summary>
        public TargetsBehaviour(string behaviourName) : this(behaviourName, TargetTypes.PROCESS, new string[] { })
        {
        }

        public TargetsBehaviour(string behaviourName, string targetType, params string[] targets)
            : base(behaviourName)
        {
            this.TargetType = targetType;
            this.Targets = targets;
        }

        #endregion         
    }
}
