/*
 * Matcher input tagged "EventViewer", keyed by a string with a long expected value; its only
 * constructor takes an explicit name.
 */
namespace HealthMonitor.TestInputModel
{
    using HealthMonitor.Interfaces;
    using HealthMonitor.TestAttributes;
    using System;

    [HealthMonitor.TestAttributes.Type("EventViewer")]
    public class EventViewerTestInput : BaseMatcherInput<string, long>
    {
                public EventViewerTestInput(string name, string eventViewerName, long filter) : base(name, eventViewerName, filter)
        {
        }
    }
}
