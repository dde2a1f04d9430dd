/*
 * Event log filter behaviour, registered under the EventViewer key so the behaviour container can
 * build it by reflection. Every filter is fixed at construction, since all setters are private.
 */
using System;
using System.Linq;

namespace HealthMonitor.TestBehaviourModel
{
    using HealthMonitor.Constants;
    using HealthMonitor.Enumerations;
    using HealthMonitor.Interfaces;
    using HealthMonitor.TestAttributes;

    [Type(TestCaseConstants.EVENTVIEWER)]
    public class EventViewerBehaviour : BaseTestCaseBehaviour, IEventViewerBehaviour
    {
        #region interface properties

        public MemberType FilterType { get; private set; }

        public EventStatus? StatusFilter { get; private set; }

        public int? EventIDFilter { get; private set; }

        public string SourceFilter { get; private set; }

        #endregion

        #region constructors

        /// <summary>
        /// Only the name and sourceFilter are required. With the defaults, new
        /// EventViewerBehaviour("app", "src") has FilterType Count and leaves both the status and
        /// ID filters null.
        /// </summary>
        public EventViewerBehaviour(string name, string sourceFilter, MemberType filterType = MemberType.Count,
                                EventStatus? statusFilter = null, int? eventIDFilter = null) : base(name)
        {
            this.SourceFilter = sourceFilter;
            this.FilterType = filterType;
            this.StatusFilter = statusFilter;
            this.EventIDFilter = eventIDFilter;
        }

        #endregion
    }
}
