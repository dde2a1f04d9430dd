/*
 * Read-only view of one event log record, implemented by EventLogItem with UTC times.
 */
using System;

namespace HealthMonitor.Interfaces
{
    using HealthMonitor.Enumerations;

    public interface IEventLogEntry
    {
        EventStatus EventType { get; }

        DateTime Time { get; }

        long EventID { get; }

        string Category { get; }

        string Source { get; }

        string Message { get; }
    }
}
