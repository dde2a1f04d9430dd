/*
 * Exercises the event log check against a log that Mono keeps on disk. Because xUnit builds a new
 * instance for each test, the constructor gives every test an empty folder and registers two
 * sources in one log. The Write helper adds entries, and Messages runs an EventViewerTestCase with
 * a given behaviour and filter number, then returns the entry messages in the order the check
 * reports them. The tests expect the newest entries first, filtered by source, by minimum
 * severity, by event id or by time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Xml;
using Xunit;

namespace HealthMonitor.Tests
{
    using HealthMonitor.Enumerations;
    using HealthMonitor.Interfaces;
    using HealthMonitor.TestBehaviourModel;
    using HealthMonitor.TestCaseModel;
    using HealthMonitor.TestInputModel;

    /// <summary>
    /// Job 5: the event log check, on a log that Mono keeps in a folder of each test's own.
    /// </summary>
    public class EventViewerTests
    {
        /// <summary>
        /// Both sources write to this one log, so filtering by source has entries to exclude.
        /// </summary>
        private const string Log = "HealthMonitorTest";

        public EventViewerTests()
        {
            // This must be set before any EventLog call; the local: prefix makes Mono store the
            // log in the new folder.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + CheckFile.NewFolder());
            foreach (var source in new[] { "srcA", "srcB" })
            {
                EventLog.CreateEventSource(source, Log);
            }
        }

        /// <summary>
        /// Defaults are the Information type and event id 1, which the report line in the check
        /// file test shows.
        /// </summary>
        private static void Write(string source, string message, EventLogEntryType type = EventLogEntryType.Information, int id = 1)
        {
            EventLog.WriteEntry(source, message, type, id);
        }

        /// <summary>
        /// The filter is the input's number: a count of entries under MemberType.Count, or a UTC
        /// file time under MemberType.Time.
        /// </summary>
        private static List<string> Messages(IEventViewerBehaviour behaviour, long filter)
        {
            var testCase = new EventViewerTestCase("events");
            testCase.SetTestBehaviour(behaviour);
            testCase.SetTestInputs(new EventViewerTestInput("log", Log, filter));
            testCase.Execute();
            // The output's Status is asserted true before Result is read, so a failed run stops
            // the test here.
            var output = (ITestCaseOutput<IList<IEventLogEntry>>)testCase.Outputs[0];
            Assert.True(output.Status);
            return output.Result.Select(p => p.Message).ToList();
        }

        [Fact]
        public void CheckFile_ReportsLatestEntriesOfTheSource()
        {
            // Five entries alternate between the sources; srcA gets three of them, one a Warning
            // with id 42.
            Write("srcA", "a one");
            Write("srcB", "b one");
            Write("srcA", "a two", EventLogEntryType.Warning, 42);
            Write("srcA", "a three");
            Write("srcB", "b two");

            // The behaviour keeps only srcA, and the input's parameter 2 limits the result to the
            // two newest entries.
            var report = CheckFile.Run("<Behaviour Type='EventViewer' Name='onlyA'><parameter value='srcA' /></Behaviour>",
                "<TestCase Type='Events' Name='events'><Behaviours><BehaviourRef Name='onlyA' /></Behaviours>" +
                $"<TestCaseInput Type='EventViewer' Name='latest'><parameter value='{Log}' /><parameter value='2' /></TestCaseInput></TestCase>");

            Assert.Equal("1", report.DocumentElement.GetAttribute("Executed"));
            var output = (XmlElement)report.SelectSingleNode("/TestCases/TestCase/TestCaseOutput");
            Assert.Equal("True", output.GetAttribute("Status"));
            // The Result text has one line per entry.
            var lines = output.SelectSingleNode("Result").InnerText.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, lines.Length);
            // The newest entry comes first, and each line ends with type, source, id, a colon and
            // the message.
            Assert.EndsWith("Information srcA 1: a three", lines[0]);
            Assert.EndsWith("Warning srcA 42: a two", lines[1]);
        }

        [Fact]
        public void StatusFilter_KeepsEntriesAtLeastAsSevere()
        {
            Write("srcA", "info");
            Write("srcA", "warning", EventLogEntryType.Warning);
            Write("srcA", "error", EventLogEntryType.Error);

            // With a Warning threshold, the info entry is dropped and error and warning are kept,
            // newest first.
            Assert.Equal(new[] { "error", "warning" }, Messages(new EventViewerBehaviour("b", "srcA", MemberType.Count, EventStatus.Warning), 10));
        }

        [Fact]
        public void EventIdFilter_KeepsEntriesOfThatId()
        {
            Write("srcA", "first", id: 5);
            Write("srcA", "other", id: 6);
            Write("srcA", "second", id: 5);

            // A null status skips severity filtering, and event id 5 keeps the two entries with
            // that id.
            Assert.Equal(new[] { "second", "first" }, Messages(new EventViewerBehaviour("b", "srcA", MemberType.Count, null, 5), 10));
        }

        [Fact]
        public void TimeFilter_KeepsEntriesSinceTheTime()
        {
            Write("srcA", "old");
            // The 50 ms pauses on both sides of the time stamp keep the old entry before it and
            // the new ones after it, even with a coarse clock.
            Thread.Sleep(50);
            var since = DateTime.UtcNow.ToFileTimeUtc();
            Thread.Sleep(50);
            Write("srcA", "new one");
            Write("srcB", "new two");

            // A null source keeps entries from both sources written after the time stamp.
            Assert.Equal(new[] { "new two", "new one" }, Messages(new EventViewerBehaviour("b", null, MemberType.Time), since));
        }
    }
}
