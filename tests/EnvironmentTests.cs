/*
 * Checks environment settings in three ways: test cases built in code and written straight to a
 * report, a check file read and run through CheckFile, and a Targets behaviour that splits one
 * test case into a child per process name. In every case the test case is executed first, then
 * XmlParser.Write turns it into XML that the asserts query by XPath. The Targets test starts
 * copies of sleep under random names so that only its own processes match, and kills them in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using Xunit;

namespace HealthMonitor.Tests
{
    using HealthMonitor.Interfaces;
    using HealthMonitor.TestBehaviourModel;
    using HealthMonitor.TestCaseModel;
    using HealthMonitor.TestInputModel;
    using HealthMonitor.Util;

    /// <summary>
    /// Job 4: environment settings, per process through a Targets behaviour.
    /// </summary>
    public class EnvironmentTests
    {
        /// <summary>
        /// An Environment input naming a setting and the value x; the tests rely on
        /// HM_ABSENT_SETTING being unset, so every check of it finds nothing.
        /// </summary>
        private const string AbsentInput = "<TestCaseInput Type='Environment' Name='absent'>" +
            "<parameter value='HM_ABSENT_SETTING' /><parameter value='x' /></TestCaseInput>";

        [Fact]
        public void AbsentSetting_PassesWhenItMustNotExist_FailsUnderStringMatch()
        {
            // With CheckExistence false, a setting that cannot be found counts as a pass.
            var mustNotExist = new EnvironmentSettingsTestCase("mustNotExist");
            mustNotExist.SetTestBehaviour(new BaseMatchBehaviour("absence") { CheckExistence = false });
            var mustMatch = new EnvironmentSettingsTestCase("mustMatch");
            // A string match has no value to compare for an absent setting, so this one is
            // expected to fail.
            mustMatch.SetTestBehaviour(new StringMatchBehaviour("match"));
            var testCases = new List<ITestCase> { mustNotExist, mustMatch };
            testCases.ForEach(p =>
            {
                // Each test case gets its own input instance, and inputs must be set before
                // Execute runs.
                p.SetTestInputs(new EnvironmentSettingsTestInput("absent", "HM_ABSENT_SETTING", "x"));
                p.Execute();
            });

            // Write works on test cases built in code, with no Read before it.
            var report = CheckFile.Report(new XmlParser().Write(testCases));

            Assert.Equal("1", ((XmlElement)report.SelectSingleNode("//TestCase[@Name='mustNotExist']")).GetAttribute("Pass"));
            Assert.Equal("1", ((XmlElement)report.SelectSingleNode("//TestCase[@Name='mustMatch']")).GetAttribute("Fail"));
            // Both outputs, the passing one and the failing one, show the setting name followed by
            // = and (not found).
            foreach (XmlNode data in report.SelectNodes("//TestCaseOutput/Data"))
            {
                Assert.Contains("HM_ABSENT_SETTING=", data.InnerText);
                Assert.Contains("(not found)", data.InnerText);
            }
        }

        [Fact]
        public void ProcessEnvironmentTestCase_NamesItsOutputAfterItselfAndItsId()
        {
            var report = CheckFile.Run("<Behaviour Type='StringMatch' Name='match' />",
                "<TestCase Type='Process' Name='proc'><parameter value='web01' /><Behaviours><BehaviourRef Name='match' /></Behaviours>" +
                AbsentInput + "</TestCase>");

            // The output name is the test case name followed by its web01 parameter in
            // parentheses.
            Assert.NotNull(report.SelectSingleNode("/TestCases/TestCase[@Name='proc']/TestCaseOutput[@Name='proc (web01)']"));
        }

        [Fact]
        public void Targets_OneChildTestCasePerProcessName_SummedIntoParent()
        {
            // Eight hex characters make the process names unique, so no other running process can
            // match them.
            var suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
            // Two processes share the hmA name and one has the hmB name; each is sleep running for
            // 60 seconds.
            var processes = new List<Process>
            {
                CheckFile.StartProcess("hmA" + suffix), CheckFile.StartProcess("hmA" + suffix), CheckFile.StartProcess("hmB" + suffix)
            };
            try
            {
                // The Targets parameters are the target kind, Process, followed by one process
                // name for each child test case.
                var report = CheckFile.Run(
                    "<Behaviour Type='StringMatch' Name='match' />" +
                    $"<Behaviour Type='Targets' Name='targets'><parameter value='Process' /><parameter value='hmA{suffix}' />" +
                    $"<parameter value='hmB{suffix}' /></Behaviour>",
                    "<TestCase Type='Environment' Name='perProcess'><Behaviours><BehaviourRef Name='match' />" +
                    "<BehaviourRef Name='targets' /></Behaviours>" + AbsentInput + "</TestCase>");

                var parent = (XmlElement)report.SelectSingleNode("/TestCases/TestCase[@Name='perProcess']");
                // There is one failed output per process, two for hmA and one for hmB, so Fail is
                // 3; the setting is absent, so none can pass.
                Assert.Equal("3", parent.GetAttribute("Fail"));
                Assert.Equal("0", parent.GetAttribute("Pass"));
                var children = parent.SelectNodes("ChildTestCases/TestCase");
                // Children are made per process name, not per process: two names give two
                // children.
                Assert.Equal(2, children.Count);
                // A child is named after the input, with the process name in parentheses, and
                // holds one output for each of the two hmA processes.
                Assert.Equal($"absent (hmA{suffix})", children[0].Attributes["Name"].Value);
                Assert.Equal(2, children[0].SelectNodes("TestCaseOutput").Count);
                Assert.Equal("1", ((XmlElement)children[1]).GetAttribute("Fail"));
                // Each output inside a child is named after the process name and its process id.
                Assert.Equal($"hmB{suffix} - {processes[2].Id}", children[1].SelectSingleNode("TestCaseOutput/@Name").Value);
            }
            finally
            {
                // Kill runs in finally, so the sleep copies do not outlive a failed assert.
                processes.ForEach(p => p.Kill());
            }
        }
    }
}
