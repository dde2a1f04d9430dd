using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Xunit;

// XmlParser shares one static document, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HealthMonitor.Tests
{
    using HealthMonitor.Interfaces;
    using HealthMonitor.Util;

    /// <summary>
    /// Writes a check file into a folder of its own and runs it as the example does.
    /// </summary>
    internal static class CheckFile
    {
        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "hm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A TestCases file of the given behaviours and test cases.
        /// </summary>
        public static string Write(string behaviours, string testCases)
        {
            var path = Path.Combine(NewFolder(), "checks.xml");
            File.WriteAllText(path, $"<TestCases><TestCaseBehaviours>{behaviours}</TestCaseBehaviours>{testCases}</TestCases>");
            return path;
        }

        public static List<ITestCase> Read(string behaviours, string testCases)
        {
            return new XmlParser().Read(Write(behaviours, testCases));
        }

        /// <summary>
        /// Reads, executes every test case and returns the report of XmlParser.Write.
        /// </summary>
        public static XmlDocument Run(string behaviours, string testCases)
        {
            var parser = new XmlParser();
            var tests = parser.Read(Write(behaviours, testCases));
            Assert.NotNull(tests);
            tests.ForEach(p => p.Execute());
            return Report(parser.Write(tests));
        }

        /// <summary>
        /// Starts a copy of sleep under the given process name, in a folder of its own.
        /// </summary>
        public static Process StartProcess(string name)
        {
            var path = Path.Combine(NewFolder(), name);
            File.Copy("/bin/sleep", path);
            return Process.Start(path, "60");
        }

        public static XmlDocument Report(string xml)
        {
            var report = new XmlDocument();
            report.LoadXml(xml);
            return report;
        }
    }
}
