/*
 * Checks reading a check file and writing its report. One test runs a full ping of loopback end to
 * end, and another expects an unresolvable host to be counted as NA and as a failed execution.
 * Read is expected to return null for a missing file and for a file that contains any unregistered
 * test case type. Separate tests cover the conversion of parameter text into typed values, a
 * decimal under a comma culture, and the default TargetPlatform. Since Read<T> is static and takes
 * a factory, a test can capture the converted parameters without building a behaviour.
 */
using System.Globalization;
using System.Threading;
using System.Xml;
using Xunit;

namespace HealthMonitor.Tests
{
    using HealthMonitor.Interfaces;
    using HealthMonitor.Util;

    /// <summary>
    /// Jobs 1 and 2: loading a check file and writing the report, and the rules they rest on.
    /// </summary>
    public class XmlParserTests
    {
        /// <summary>
        /// A Ping behaviour with one numeric parameter, shared through its Name quick.
        /// </summary>
        private const string PingBehaviour = "<Behaviour Type='Ping' Name='quick'><parameter value='1000' /></Behaviour>";

        [Fact]
        public void LoadExecuteAndReport_PingOfLoopback()
        {
            var report = CheckFile.Run(PingBehaviour,
                "<TestCase Type='Ping' Name='loopback'><Behaviours><BehaviourRef Name='quick' /></Behaviours>" +
                "<TestCaseInput Type='Ping' Name='local'><parameter value='127.0.0.1' /></TestCaseInput></TestCase>");

            var root = report.DocumentElement;
            // Executed and FailedExecution on the root count test cases run and test cases that
            // failed to execute.
            Assert.Equal("1", root.GetAttribute("Executed"));
            Assert.Equal("0", root.GetAttribute("FailedExecution"));
            var testCase = (XmlElement)root.SelectSingleNode("TestCase[@Name='loopback']");
            Assert.Equal("1", testCase.GetAttribute("Pass"));
            Assert.Equal("True", testCase.SelectSingleNode("TestCaseOutput[@Type='Ping']/@Status").Value);
        }

        [Fact]
        public void Ping_UnresolvableHost_FailsWithErrorAndCountsNA()
        {
            // Names under .invalid never resolve, so the ping cannot execute at all.
            var report = CheckFile.Run(PingBehaviour,
                "<TestCase Type='Ping' Name='nowhere'><Behaviours><BehaviourRef Name='quick' /></Behaviours>" +
                "<TestCaseInput Type='Ping' Name='unknown'><parameter value='no-such-host.invalid' /></TestCaseInput></TestCase>");

            Assert.Equal("1", report.DocumentElement.GetAttribute("FailedExecution"));
            var testCase = (XmlElement)report.SelectSingleNode("/TestCases/TestCase");
            // A failed execution counts as NA, not Fail, in the test case's three counters.
            Assert.Equal(new[] { "0", "0", "1" }, new[] { testCase.GetAttribute("Pass"), testCase.GetAttribute("Fail"), testCase.GetAttribute("NA") });
            Assert.Equal("NA", testCase.SelectSingleNode("TestCaseOutput/@Status").Value);
            Assert.Contains("no-such-host.invalid", testCase.SelectSingleNode("TestCaseOutput/Error").InnerText);
        }

        [Fact]
        public void Read_MissingFile_ReturnsNull()
        {
            // Read returns null for a missing file rather than throwing, which Main in the example
            // depends on.
            Assert.Null(new XmlParser().Read(System.IO.Path.Combine(CheckFile.NewFolder(), "absent.xml")));
        }

        [Fact]
        public void Read_TestCaseOfUnregisteredType_RejectsWholeFile()
        {
            // The first test case is valid, but the unknown type in the second makes Read return
            // null for the whole file.
            var tests = CheckFile.Read(PingBehaviour,
                "<TestCase Type='Ping' Name='known'><Behaviours /></TestCase>" +
                "<TestCase Type='NoSuchCheck' Name='unknown'><Behaviours /></TestCase>");

            Assert.Null(tests);
        }

        [Fact]
        public void Read_ConvertsParametersToBoolIntDoubleOrString()
        {
            var node = new XmlDocument();
            node.LoadXml("<B><Behaviour Type='T' Name='n'><parameter value='true' /><parameter value='5' />" +
                         "<parameter value='5.5' /><parameter value='text' /></Behaviour></B>");
            object[] given = null;

            // For each Behaviour element, Read<T> calls the factory with its type and parameters;
            // returning null here only captures them.
            XmlParser.Read<ITestBehaviour>(node.DocumentElement, "Behaviour", (type, parameters) =>
            {
                given = parameters;
                return null;
            });

            // Name comes first, then each value in its first fitting type: true becomes a bool, 5
            // an int, 5.5 a double, and text stays a string.
            Assert.Equal(new object[] { "n", true, 5, 5.5, "text" }, given);
        }

        [Fact]
        public void Read_DecimalParameterUnderCommaCulture_KeepsItsValue()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so culture-dependent parsing would
            // misread 5.5.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // No behaviours are declared and the test case has an empty Behaviours element.
                var report = CheckFile.Run("",
                    "<TestCase Type='Environment' Name='decimal'><Behaviours />" +
                    "<TestCaseInput Type='Environment' Name='ratio'><parameter value='HM_RATIO' /><parameter value='5.5' /></TestCaseInput></TestCase>");

                // Data is expected to show the value 5.5 exactly as given.
                Assert.StartsWith("HM_RATIO=5.5;", report.SelectSingleNode("//TestCaseOutput/Data").InnerText);
            }
            finally
            {
                // The culture is restored in finally, so later tests on this thread do not run
                // under de-DE.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Read_TargetPlatformIsAnyWhenAbsent()
        {
            var tests = CheckFile.Read(PingBehaviour,
                "<TestCase Type='Ping' Name='plain'><Behaviours /></TestCase>" +
                "<TestCase Type='Ping' Name='x86' TargetPlatform='x86'><Behaviours /></TestCase>");

            // Without a TargetPlatform attribute, the test case reports any.
            Assert.Equal("any", tests[0].TargetPlatform);
            Assert.Equal("x86", tests[1].TargetPlatform);
        }
    }
}
