/*
 * Runs a GacAssembly check through a Presence behaviour whose single parameter is read as a bool,
 * as XmlParserTests shows. One input names System.Xml, which the test expects to find in the
 * cache, and the other names an assembly that is not there. The second test sets the flag to false
 * and expects both results to reverse.
 */
using System.Xml;
using Xunit;

namespace HealthMonitor.Tests
{
    /// <summary>
    /// Job 6: an assembly in the global assembly cache.
    /// </summary>
    public class GacInstallationTests
    {
        /// <summary>
        /// checkExistence is passed in as true or false, and the parser turns that text into a
        /// bool.
        /// </summary>
        private static XmlDocument Run(string checkExistence)
        {
            return CheckFile.Run($"<Behaviour Type='Presence' Name='presence'><parameter value='{checkExistence}' /></Behaviour>",
                "<TestCase Type='GacAssembly' Name='gac'><Behaviours><BehaviourRef Name='presence' /></Behaviours>" +
                "<TestCaseInput Type='GacAssembly' Name='xml'><parameter value='System.Xml, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089' /></TestCaseInput>" +
                "<TestCaseInput Type='GacAssembly' Name='absent'><parameter value='HealthMonitor.Absent, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089' /></TestCaseInput>" +
                "</TestCase>");
        }

        private static string Status(XmlDocument report, string input)
        {
            // Outputs are looked up by the input's name, and their Status attribute is True or
            // False.
            return report.SelectSingleNode($"/TestCases/TestCase/TestCaseOutput[@Name='{input}']/@Status").Value;
        }

        [Fact]
        public void AssemblyInCachePasses_AbsentOneFails()
        {
            var report = Run("true");

            Assert.Equal("True", Status(report, "xml"));
            Assert.Equal("False", Status(report, "absent"));
        }

        [Fact]
        public void CheckExistenceFalse_TurnsBothRound()
        {
            // With the flag false, a found assembly fails and a missing one passes.
            var report = Run("false");

            Assert.Equal("False", Status(report, "xml"));
            Assert.Equal("True", Status(report, "absent"));
        }
    }
}
