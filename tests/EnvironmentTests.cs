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
        private const string AbsentInput = "<TestCaseInput Type='Environment' Name='absent'>" +
            "<parameter value='HM_ABSENT_SETTING' /><parameter value='x' /></TestCaseInput>";

        [Fact]
        public void Targets_OneChildTestCasePerProcessName_SummedIntoParent()
        {
            var suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
            var processes = new List<Process>
            {
                CheckFile.StartProcess("hmA" + suffix), CheckFile.StartProcess("hmA" + suffix), CheckFile.StartProcess("hmB" + suffix)
            };
            try
            {
                var report = CheckFile.Run(
                    "<Behaviour Type='StringMatch' Name='match' />" +
                    $"<Behaviour Type='Targets' Name='targets'><parameter value='Process' /><parameter value='hmA{suffix}' />" +
                    $"<parameter value='hmB{suffix}' /></Behaviour>",
                    "<TestCase Type='Environment' Name='perProcess'><Behaviours><BehaviourRef Name='match' />" +
                    "<BehaviourRef Name='targets' /></Behaviours>" + AbsentInput + "</TestCase>");

                var parent = (XmlElement)report.SelectSingleNode("/TestCases/TestCase[@Name='perProcess']");
                Assert.Equal("3", parent.GetAttribute("Fail"));
                Assert.Equal("0", parent.GetAttribute("Pass"));
                var children = parent.SelectNodes("ChildTestCases/TestCase");
                Assert.Equal(2, children.Count);
                Assert.Equal($"absent (hmA{suffix})", children[0].Attributes["Name"].Value);
                Assert.Equal(2, children[0].SelectNodes("TestCaseOutput").Count);
                Assert.Equal("1", ((XmlElement)children[1]).GetAttribute("Fail"));
                Assert.Equal($"hmB{suffix} - {processes[2].Id}", children[1].SelectSingleNode("TestCaseOutput/@Name").Value);
            }
            finally
            {
                processes.ForEach(p => p.Kill());
            }
        }
    }
}
