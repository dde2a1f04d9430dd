namespace HealthMonitor.TestOutputModel
{
    using HealthMonitor.Interfaces;
    using HealthMonitor.TestAttributes;
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Outputs holding a list of event log entries.
    /// </summary>
    [HealthMonitor.TestAttributes.Type("EventViewer")]
    public class EventViewerTestOutput : BaseTestCaseOutput<IList<IEventLogEntry>>
    {
        public EventViewerTestOutput(string name, IList<IEventLogEntry> result, IException exception = null, object data = null) : base(name, result, exception, data)
        {
        }

        /// <summary>
        /// Each entry starts on a new line, and the text begins with a newline. An empty or null
        /// list gives "", which leaves Status null.
        /// </summary>
        public override string GetResult()
        {
            StringBuilder builder = new StringBuilder();
            if (this.Result != null)
            {
                foreach (IEventLogEntry entry in this.Result)
                {
                    builder.AppendFormat("{0}{1}", Environment.NewLine, entry);
                }
            }
            return builder.ToString();
        }
    }
}
