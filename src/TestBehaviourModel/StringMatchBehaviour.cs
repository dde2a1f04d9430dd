/*
 * Match behaviour for strings with case and trimming options. It is registered under the
 * StringMatch key, and both options are fixed at construction.
 */
using System;

namespace HealthMonitor.TestBehaviourModel
{
    using HealthMonitor.Constants;
    using HealthMonitor.Interfaces;
    using HealthMonitor.TestAttributes;

    [Type(TestCaseConstants.STRINGMATCH)]
    public class StringMatchBehaviour : BaseMatchBehaviour
    {
        private bool ignoreCase;
        private bool trimExcess;

        public bool IgnoreCase
        {
            get { return this.ignoreCase; }
            private set { this.ignoreCase = value; }
        }

        public bool Trim
        {
            get { return this.trimExcess; }
            private set { this.trimExcess = value; }
        }

        /// <summary>
        /// The defaults are ignoreCase false, trimExcess true and matchValue true. CheckExistence
        /// is always true here, because BaseMatchBehaviour passes true to its base.
        /// </summary>
        public StringMatchBehaviour(string behaviourName, bool ignoreCase = false, bool trimExcess = true, bool matchValue = true)
            : base(behaviourName, matchValue)
        {
            this.ignoreCase = ignoreCase;
            this.trimExcess = trimExcess;
        }
    }
}
