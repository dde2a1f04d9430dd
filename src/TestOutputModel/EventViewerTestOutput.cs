namespace HealthMonitor.TestOutputModel
{
    using HealthMonitor.Interfaces;
    using HealthMonitor.TestAttributes;
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Outputs holding a list of event log entries. Status is true when the log was read, and null
    /// when there is an error.
    /// </summary>
    [HealthMonitor.TestAttributes.Type("EventViewer")]
    public class EventViewerTestOutput : BaseTestCaseOutput<IList<IEventLogEntry>>
    {
        public EventViewerTestOutput(string name, IList<IEventLogEntry> result, IException exception = null, object data = null) : base(name, result, exception, data)
        {
            if (exception == null)
            {
                this.Status = true;
            }
        }

        /// <summary>
        /// Each entry starts on a new line, and the text begins with a newline. An empty or null
        /// list gives "".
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
