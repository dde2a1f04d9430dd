/*
 * Turns a Windows EventLogEntry into an IEventLogEntry whose values can only be set inside the
 * class. CreateEventLogItem copies the id, source, category and message, maps the entry type onto
 * EventStatus, and stores the time in UTC. The implicit operator lets an EventLogEntry be assigned
 * straight to an EventLogItem through that factory.
 */
using System;
using System.Diagnostics;

namespace HealthMonitor.EventLogs
{
    using HealthMonitor.Constants;
    using HealthMonitor.Enumerations;
    using HealthMonitor.Interfaces;

    public class EventLogItem : IEventLogEntry
    {
        #region properties

        public EventStatus EventType { get; private set; }

        public DateTime Time { get; private set; }

        public long EventID { get; private set; }

        public string Category { get; private set; }

        public string Source { get; private set; }

        public string Message { get; private set; }

        #endregion

        #region constructors

        /// <summary>
        /// Fallback used when copying fails: only Time is set, to the current time in UTC.
        /// </summary>
        public EventLogItem()
        {
            Time = DateTime.Now.ToUniversalTime();
        }

        /// <summary>
        /// Leaves Time at DateTime.MinValue until the factory sets it.
        /// </summary>
        public EventLogItem(long eventID, string source, string category)
        {
            this.EventID = eventID;
            this.Source = source;
            this.Category = category;
        }

        #endregion

        #region methods

        public static EventLogItem CreateEventLogItem(EventLogEntry entry)
        {
            EventLogItem eventItem = null;
            try
            {
                // InstanceId keeps the qualifier bits, so it can differ from the plain event
                // number of the entry.
                eventItem = new EventLogItem(entry.InstanceId, entry.Source, entry.Category);
                EventStatus status;
                switch (entry.EntryType)
                {
                    case EventLogEntryType.Error:
                        status = EventStatus.Error;
                        break;
                    // Failure audits are the only entry type mapped to Critical.
                    case EventLogEntryType.FailureAudit:
                        status = EventStatus.Critical;
                        break;
                    case EventLogEntryType.Information:
                        status = EventStatus.Information;
                        break;
                    case EventLogEntryType.SuccessAudit:
                        status = EventStatus.Success;
                        break;
                    case EventLogEntryType.Warning:
                        status = EventStatus.Warning;
                        break;
                    // Values outside the five named types, such as 0, count as Success.
                    default:
                        status = EventStatus.Success;
                        break;
                }
                eventItem.EventType = status;
                eventItem.Message = entry.Message;
                eventItem.Time = entry.TimeGenerated.ToUniversalTime();
            }
            catch (Exception)
            {
                // Any exception, including one from a null entry, yields the fallback item:
                // EventID 0, null strings, and EventType Critical because Critical is enum value
                // 0.
                eventItem = new EventLogItem();
            }
            return eventItem;
        }

        /// <summary>
        /// The entry on one line: time, type, source, id and message.
        /// </summary>
        public override string ToString()
        {
            // The "u" format writes a sortable universal time ending in Z, and null strings print
            // as empty.
            return $"{this.Time:u} {this.EventType} {this.Source} {this.EventID}: {this.Message}";
        }

        #endregion

        #region operator

        /// <summary>
        /// Never throws, since the factory catches every exception.
        /// </summary>
        public static implicit operator EventLogItem(EventLogEntry entry)
        {
            return CreateEventLogItem(entry);
        }

        #endregion
    }
}
